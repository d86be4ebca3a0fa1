using System.Collections.Generic;

namespace FrimwareTools.Server
{
    /// <summary>
    /// Commands of the firmware server: the three loads of a device's release, beta and alpha image,
    /// and the checks of the Control and HubMom1dol images.
    /// </summary>
    public enum TypeComand
    {
        CmdLoadReleaseFw,
        CmdLoadBetaFw,
        CmdLoadAlfaFw,
        FwControl_CheckFwV,
        FwHubMom1dol_CheckFwW,
    }

    public enum TypeVersionFw
    {
        Release,
        Beta,
        Control,
        HubMom1dol,
        Hub,
    }

    /// <summary>
    /// One image the server holds, or why none can be offered: IsError with IsErrorServer when the
    /// server could not be asked, IsError alone when it has nothing newer for the device.
    /// </summary>
    public class ResultCheckFw
    {
        public bool IsError { get; set; }
        public bool IsErrorServer { get; set; }
        public string Message { get; set; } = string.Empty;
        public string VersionFw { get; set; } = string.Empty;
        public int LenghtFw { get; set; }
        public uint CrcFw { get; set; }
        public uint TimeT { get; set; }

        internal static ResultCheckFw Error(string message, bool isErrorServer)
        {
            return new ResultCheckFw { IsError = true, IsErrorServer = isErrorServer, Message = message };
        }
    }

    public class ResultCheckAllFw
    {
        public ResultCheckFw? ReleaseFw { get; set; }
        public ResultCheckFw? BetaFw { get; set; }
        public ResultCheckFw? AlfaFw { get; set; }
    }

    public class ResultCheckFwWithCommand
    {
        public ResultCheckFw ResultCheckFw { get; set; }
        public TypeComand Command { get; set; }
    }

    public class ResultLoadFw
    {
        public bool IsError { get; set; }
        public string Message { get; set; } = string.Empty;
        public byte[] ArrayFw { get; set; } = new byte[0];
    }
}
