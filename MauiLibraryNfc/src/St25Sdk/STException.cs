/*
 * Exception that carries an error code, optional raw error data, and a tag naming its source.
 * Wrapping another STException copies that exception's code, data and tag and ignores the tag
 * argument; any other inner exception gives INVALID_ERROR_CODE. The constructors that take an
 * error code or an STException pass no message to the base class.
 */
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk;

public class STException : Exception
{
    private readonly STExceptionCode mErrorCode;
    private readonly byte[] mErrorData;
    private readonly string mTag;

    public STException(string tag, string msg) : base(msg)
    {
        mErrorCode = STExceptionCode.INVALID_ERROR_CODE;
        mErrorData = null;
        mTag = tag;
    }

    public STException(string tag, Exception e) : base(e.Message, e)
    {
        if (e is STException e1)
        {
            mErrorCode = e1.mErrorCode;
            mErrorData = e1.mErrorData;
            mTag = e1.mTag;
        }
        else
        {
            mErrorCode = STExceptionCode.INVALID_ERROR_CODE;
            mErrorData = null;
            mTag = tag;
        }
    }

    public STException(string tag, STExceptionCode errorCode)
    {
        mErrorData = null;
        mErrorCode = errorCode;
        mTag = tag;
    }

    public STException(string tag, STExceptionCode errorCode, byte[] errorData)
    {
        mErrorCode = errorCode;
        mErrorData = errorData;
        mTag = tag;
    }

    /// <summary>
    /// Copies only the code, data and tag; the message and inner exception are not carried over.
    /// </summary>
    public STException(STException stException)
    {
        mErrorCode = stException.mErrorCode;
        mErrorData = stException.mErrorData;
        mTag = stException.mTag;
    }

    public STExceptionCode Error => mErrorCode;

    public byte[] ErrorData => mErrorData;

    public string Tag => mTag;


    public override string ToString()
    {
        // Prints the tag, the code name, and the error data in hex.
        return $"{mTag} {mErrorCode.ToString()} {Helper.ConvertHexByteArrayToString(mErrorData)}";
    }
}
