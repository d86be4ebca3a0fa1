/*
 * Builds the two password-reset requests and decodes their replies. The constructor that is called
 * fixes the operation. WriteParam turns that operation into a framed packet of header, payload and
 * CRC. ParsResetPassword picks how to read a reply by its command code. The constructor that takes
 * a key selects a reset carrying that key, and the one without a key selects a hash request.
 */
using System.Collections.Generic;
namespace PrineraConsts.ClassesSender;

public class RequestResetPassword : BaseSender
{
    public RequestResetPassword(byte[] arrayResetPassword)
    {
        // The flag is true only for a non-null 16-byte key; any other key still selects
        // ResetPassword but clears the flag.
        needWriteParam = (arrayResetPassword != null) && (arrayResetPassword.Length == 16) ? true : false;
        _arrayResetPassword = arrayResetPassword;
        _typeOperation = TypeOperationResetPassword.ResetPassword;
    }
    public RequestResetPassword()
    {
        _typeOperation = TypeOperationResetPassword.GetHash;
    }
    public override byte[] WriteParam()
    {
        if(_typeOperation == TypeOperationResetPassword.ResetPassword)
        {
            byte[] arrayData = new byte[25];
            arrayData[0] = 0x19; // размер посылки - 25 байт
            arrayData[1] = 0x00;
            //-----------время начала операции
            var ticks = PRINERAConfigConst.GetTimeSpan();
            // Low 32 bits of the operation time, least significant byte first.
            arrayData[2] = (byte)(ticks & 0xFF);
            arrayData[3] = (byte)((ticks >> 8) & 0xFF);
            arrayData[4] = (byte)((ticks >> 16) & 0xFF);
            arrayData[5] = (byte)((ticks >> 24) & 0xFF);
            //------------
            arrayData[6] = 0x82; // команда 0x82 - исполнительный модуль
            arrayData[7] = 0xF0; // команда - сбросить пароль с записью в будущем конфиг
                                 //------------
            int offSet = 8;
            // The 16 key bytes fill indexes 8 to 23, leaving offSet at 24, so the CRC (start 0,
            // length argument 24) lands in index 24, the last byte.
            for ( int ix = 0; ix < 16; ix++)
            {
                arrayData[offSet++] = _arrayResetPassword[ix];
            }
            arrayData[offSet] = PRINERAConfigConst.CRC_1wire(arrayData, 0, offSet);
            return  arrayData;
        }
        else
        {
            byte[] arrayData = new byte[9];
            arrayData[0] = 0x09; // размер посылки - 9 байт
            arrayData[1] = 0x00;
            //-----------время начала операции
            var ticks = PRINERAConfigConst.GetTimeSpan();
            arrayData[2] = (byte)(ticks & 0xFF);
            arrayData[3] = (byte)((ticks >> 8) & 0xFF);
            arrayData[4] = (byte)((ticks >> 16) & 0xFF);
            arrayData[5] = (byte)((ticks >> 24) & 0xFF);
            //------------
            arrayData[6] = 0x82; // команда 0x82 - исполнительный модуль
            arrayData[7] = 0xF1; // команда - запросить хэш для сброса пароля
                                 //------------
            arrayData[8] = PRINERAConfigConst.CRC_1wire(arrayData, 0, arrayData.Length-1);
            return arrayData;
        }
    }
    public ResultResetPassword ParsResetPassword(byte cmdCode, IList<byte> buff, int startOffset)
    {
        // A 0xF0 reply is one status byte at startOffset; any other code is read as a hash reply.
        if(cmdCode == 0xF0)
        {
            return new ResultResetPassword(TypeOperationResetPassword.ResetPassword, (ELoaderCmd)buff[startOffset]);
        }
        else
        {
            // The hash needs 16 bytes from startOffset: with startOffset 8, Count must be at least
            // 24, otherwise the result is lcLenErr.
            if(buff.Count >= (startOffset + 16))
            {
                byte[] arrayHash = new byte[16];
                for(int ix = 0; ix < arrayHash.Length; ix++)
                {
                    arrayHash[ix] = buff[ix + startOffset];
                }
                return new ResultResetPassword(arrayHash);
            }
            else
            {
                return new ResultResetPassword(TypeOperationResetPassword.GetHash, ELoaderCmd.lcLenErr);
            }
        }
    }
    private TypeOperationResetPassword _typeOperation;
    private byte[] _arrayResetPassword;
}
