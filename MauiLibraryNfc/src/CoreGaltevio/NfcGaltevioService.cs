/*
 * Static entry point that holds a single NfcGaltevioHandler and forwards each call to it. Init
 * must run first, because every other method dereferences the handler without a null check, and a
 * second Init replaces the handler. Start begins an EEPROM read, and all results come back through
 * the ManagerNfcEvent that Init returns.
 */
using System;
using Microsoft.Maui.Controls;
using PrineraConsts;

namespace MauiLibraryNfc.CoreGaltevio;
public class NfcGaltevioService
{
    private static NfcGaltevioHandler? _nfcGaltevioHandler;

    public static ManagerNfcEvent Init(Action<bool>? changedListening)
    {
        _nfcGaltevioHandler = new NfcGaltevioHandler(changedListening);
        return _nfcGaltevioHandler.ManagerEvent;
    }

    public static bool Start()
    {
        return _nfcGaltevioHandler!.Start(NfcTkwIlteration.ReadEeprom);
    }

    public static bool WritePasswordMode(string password, StatusWirelessSensor mode)
    {
        return _nfcGaltevioHandler!.WritePasswordMode(password, mode);
    }

    public static bool WriteMode(string passToWrite, StatusWirelessSensor mode)
    {
        return _nfcGaltevioHandler!.WriteMode(passToWrite, mode);
    }

    public static bool GetHash()
    {
        return _nfcGaltevioHandler!.GetHash();
    }

    public static bool ResetPassword(byte[] arrayResetPassword)
    {
        return _nfcGaltevioHandler!.ResetPassword(arrayResetPassword);
    }
    
    public static ManagerNfcEvent GetManagerEvent()
    {
        return _nfcGaltevioHandler!.ManagerEvent;
    }
    
    public static bool Repeat()
    {
        return _nfcGaltevioHandler!.Repeat();
    }
}
