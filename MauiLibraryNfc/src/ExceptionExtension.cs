/*
 * Gives exceptions a PrintStackTrace method that writes only the message text to Trace.
 */
using System;
using System.Diagnostics;
using MauiLibraryNfc.St25Sdk;

namespace MauiLibraryNfc;

public static class ExceptionExtension
{
    public static void PrintStackTrace(this Exception exception)
    {
        Trace.WriteLine(exception.Message);
    }
}
