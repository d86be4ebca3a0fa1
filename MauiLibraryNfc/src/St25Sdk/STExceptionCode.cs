namespace MauiLibraryNfc.St25Sdk
{
	/**
	 * List of possible exceptions that can occur.
	 */
	public enum STExceptionCode
	{
        /** Return code given when an invalid error code is given. */
        INVALID_ERROR_CODE = 0,
        /** Return code given when the wrong data is given as a parameter. */
        INVALID_DATA = 1,
        /** Return code given when an invalid cc file is encountered. */
        INVALID_CCFILE = 2,
        /** Return code given when an ndef message is not supported. */
        INVALID_NDEF_DATA = 3,
        /** Return code given when the ndef message is too long. */
        NDEF_MESSAGE_TOO_BIG = 4,
        /** Return code given when the wrong parameter is encountered. */
        BAD_PARAMETER = 5,
        /** Return code given when a tag command was called from the UI thread */
        TAG_CMD_CALLED_FROM_UI_THREAD = 6,
        /** Return code given when the tag is not in the field. */
        TAG_NOT_IN_THE_FIELD = 7,
        /** Return code given when config password is needed. */
        CONFIG_PASSWORD_NEEDED = 8,
        /** Return code given when an invalid block address is given. */
        INVALID_BLOCK_ADDRESS = 9,
        /** Return code given when an allocation failure is encountered. */
        MEMORY_ALLOCATION_FAILURE = 10,
        /** Return code given when a command fails. */
        CMD_FAILED = 11,
        /** Return code given when the file is empty. */
        FILE_EMPTY = 12,
        /** Return code given when the tag and the reader got disconnected */
        CONNECTION_ERROR = 13,
        /** Return code given when the feature is not implemented. */
        NOT_IMPLEMENTED = 14,
        /** Return code given when the feature is not supported for now. */
        NOT_SUPPORTED = 15,
        /** Return code given when a CRC error is encountered. */
        CRC_ERROR = 16,
        /** Return code given when a problem encountered with the RF Reader. */
        RFREADER_FAILURE = 17,
        /** Return code given when a block is locked. */
        BLOCK_LOCKED = 18,
        /** Return code given when commands are not supported */
        ISO15693_CMD_NOT_SUPPORTED = 19,
        /**
         * The command code is not recognized
         */
        ISO15693_CMD_NOT_RECOGNIZED = 20,
        /**
         * Option not supported.
         */
        ISO15693_CMD_OPTION_NOT_SUPPORTED = 21,
        /**
         * No information
         */
        ISO15693_ERROR_WITH_NO_INFORMATION = 22,
        /**
         * The specified block is not available.
         */
        ISO15693_BLOCK_NOT_AVAILABLE = 23,
        /**
         * The specified block is already locked and thus cannot be locked again.
         */
        ISO15693_BLOCK_ALREADY_LOCKED = 24,
        /**
         * The specified block is locked and its content cannot be changed.
         */
        ISO15693_BLOCK_IS_LOCKED = 25,
        /**
         * The specified block was not successfully programmed.
         */
        ISO15693_BLOCK_PROGRAMMING_FAILED = 26,
        /**
         * The specified block was not successfully locked.
         */
        ISO15693_BLOCK_LOCKING_FAILED = 27,
        /**
         * Sector is cryptographically protected and specified password is incorrect
         */
        ISO15693_BLOCK_PROTECTED = 28,
        /**
         * Generic Cryptographic Error
         */
        ISO15693_GENERIC_CRYPTOGRAPHIC_ERROR = 29,
        /** Return code given when a problem encountered with the RF Reader. */
        RFREADER_NO_RESPONSE = 30,
        /**
         * INS not supported.
         */
        INS_FIELD_NOT_SUPPORTED = 31,

        /**
         * CLA not supported.
         */
        CLASS_NOT_SUPPORTED = 32,

        /**
         * Invalid coding: wrong P1P2.
         */
        INVALID_P1_P2 = 33,

        /**
         * Wrong AID
         */
        FILE_APPLICATION_NOT_SUPPORTED = 34,

        /**
         * Incorrect parameter in the Command Header field.
         */
        INVALID_CMD_PARAM = 35,

        /**
         * Incorrect parameter in the Command Data field.
         */
        INVALID_DATA_PARAM = 36,

        /// <summary>
        /// Codes are numbered consecutively and fixed; callers may compare or store the integers,
        /// so never renumber or reuse a value.
        /// </summary>
        DATA_NOT_USABLE = 37,

        /**
         * Security status not satisfied.
         */
        WRONG_SECURITY_STATUS = 38,

        /**
         * Command data format is not compliant with the file type.
         */
        INVALID_CMD_FOR_FILE = 39,

        /**
         * Lc, Le are not coding as specified to the previous command
         */
        INVALID_USE_CONTEXT = 40,

        /**
         * Wrong length
         */
        WRONG_LENGTH = 41,

        /**
         * Update error
         */
        UPDATE_ERROR = 42,

        /**
         * Password error
         */
        WRONG_PASSWORD = 43,

        /**
         * Security status not satisfied and tag was waiting a password presenting
         */
        PASSWORD_NEEDED = 44,

        /**
         * End of File or record reached before reading Le bytes
         */
        EOF = 45,
        /// <summary>
        /// Codes from here on carry no description; the name is the only meaning the code gives
        /// them.
        /// </summary>
        FILE_OVERFLOW = 46,
        UNKNOWN_ANSWER = 47,
        /// <summary>
        /// Type 2 and Type 3 tag failures are kept apart from the ISO 15693 codes above so callers
        /// can tell the tag technology apart.
        /// </summary>
        NFC_TYPE2_NACK = 48,
        NFC_TYPE2_WRONG_ACK_NACK = 49,
        NFC_TYPE2_STATIC_LOCK_INVALID_VALUES = 50,
        NFC_TYPE2_STATIC_LOCK_LOCKED = 51,
        NFC_TYPE3_ERROR_OUT_OF_SCOPE = 52,
        NFC_TYPE3_ERROR_RFU = 53,
        NFC_TYPE3_ERROR_MEMORY_ERROR = 54,
        NFC_TYPE3_ERROR_EXCESSIVE_WRITES = 55,
        NFC_TYPE3_ERROR_PROPRIETARY_ERROR_CONDITIONS = 56,
        NFC_TYPE3_NDEF_WRITE_NOT_FINISHED = 57,
        PERMANENTLY_LOCKED = 58,
        /// <summary>
        /// Raised for commands that cannot run while the reader is in an eval transceive mode.
        /// </summary>
        TRANSCEIVE_EVAL_MODE = 59,
        IMPLEMENTED_IN_NDA_VERSION = 60, 
        MISSING_LIBRARY = 61, 
        /// <summary>
        /// Mailbox transfer failures, for when the mailbox is disabled or the host has put no
        /// message yet.
        /// </summary>
        DISABLE_MAILBOX = 62,
        HOST_NOT_PUT_MSG = 63
    }
}
