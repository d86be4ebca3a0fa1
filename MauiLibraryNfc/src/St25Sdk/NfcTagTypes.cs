namespace MauiLibraryNfc.St25Sdk;

/// <summary>
/// Tag technologies as reported at detection. Only the type V (ISO 15693) family is handled by the
/// command classes here.
/// </summary>
public enum NfcTagTypes
{
    NFC_TAG_TYPE_UNKNOWN,
    /// <summary>
    /// Several values name the same technology under different labels, so a tag may map to more
    /// than one name.
    /// </summary>
    NFC_TAG_TYPE_1,
    NFC_TAG_TYPE_2,

    /**
     * NFC Forum type 3, also using JIS 6319-4 standard. Type 3 tags can operate at 212 or 424 kbit/s.
     */
    NFC_TAG_TYPE_3,

    /**
     * NFC Forum type 4 tag, corresponding to ISO/IEC 18092[2]. Tag can subsequently operate at 106, 212 or 424 kbit/s.
     */
    NFC_TAG_ISO18092,

    /**
     * NFC Forum type 4 tag, corresponding to ISO/IEC 14443[4]-A. Tag can operate at 106, 212, 424 or 848 kbit/s
     * Mifare and Android HCE uses this technology.
     */
    NFC_TAG_TYPE_4A,

    /**
     * NFC Forum type 4 tag, corresponding to ISO/IEC 14443[4]-B. Tag can operate at 106, 212, 424 or 848 kbit/s.
     */
    NFC_TAG_TYPE_4B,

    /**
     * Proximity Inductive Coupling Card.
     */
    NFC_TAG_ISO14443SR,

    /**
     * ISO/IEC 14443 Type A Card.
     * Activation Type A (106 kbps).
     * ISO 14443-3A compliant tags using this technology will be detected.
     */
    NFC_TAG_TYPE_A,

    /**
     * ISO/IEC 14443 Type B Card.
     * Activation Type B (106 kbps).
     * ISO 14443-3B compliant tags using this technology will be detected.
     */
    NFC_TAG_TYPE_B,

    /**
     * NFC Forum type 3 tag.
     * Activation Type F (212 and 424 kbps).
     * JIS 6319-4 compliant tags using this technology will be detected.
     */
    NFC_TAG_TYPE_F,

    /**
     * NFC Forum type 5 tag.
     * Activation Type V (26 kbps).
     * ISO 15693 compliant tags using this technology will be detected.
     */
    NFC_TAG_TYPE_V,

    /**
     * NFC Forum 12 tag.
     * Activation Type PicoPass.
     * PicoPass compliant tags using this technology will be detected.
     */
    NFC_TAG_PICOPASS,
}
