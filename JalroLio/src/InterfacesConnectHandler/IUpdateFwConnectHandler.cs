/*
 * Declares starting release, beta and alfa firmware transfers, each given a version, a length, a
 * CRC and a timeT value, and sending firmware pieces at step offsets.
 */
using System;
using PrineraConsts;

namespace JalroLio.InterfacesConnectHandler
{
    public interface IUpdateFwConnectHandler
    {
        void SendReleaseFw(string fwVersion, int lenghtFw, UInt32 crcFw, UInt32 timeT);
        void SendBetaFw(string fwVersion, int lenghtFw, UInt32 crcFw, UInt32 timeT);
        void SendAlfaFw(string fwVersion, int lenghtFw, UInt32 crcFw, UInt32 timeT);
        void SendPieceFw(PrineraConsts.TypeCmdOperationWithFw modeReadWrite, string fwVersion, int offsetStepFw, byte[] arrayFw);
    }
}
