/*
 * Platform contract for dialogs: an optional style number, a password dialog with OK, forgot and
 * show-password callbacks, and a multi-entry dialog that reports back through onOk.
 */
using System;

namespace MauiLibrary.Dependency
{
    public interface IManagerUserDialogs
    {
        int? AndroidStyleUserDialog();

        DialogPasswordBase DialogPassword(DialogPasswordParam param, Action<bool, string> onOk, Action onForgot, Action<bool> changeShowPassword);
        DialogPasswordBase DialogMultiplyEntry(DialogMultiplyEntryParam param, Action<DialogMultiplyEntryResult> onOk);
    }
}
