/*
 * Exposes registers as a full list and a dynamic list, and looks up one STRegister by its int
 * address.
 */
using System.Collections.Generic;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    internal interface RegisterInterface
    {
        List<STRegister> RegisterList { get; }

        List<STRegister> DynamicRegisterList { get; }

        STRegister GetRegister(int registerAddress);
    }
}
