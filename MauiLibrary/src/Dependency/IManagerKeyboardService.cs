/*
 * Platform contract raising events when the on-screen keyboard shows or hides.
 */
using System;

namespace MauiLibrary.Dependency
{
    public interface IManagerKeyboardService
    {
        event EventHandler KeyboardIsShown;
        event EventHandler KeyboardIsHidden;
    }
}
