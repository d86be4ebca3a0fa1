/*
 * Platform contract that shows a message with an image stream for an element and returns a
 * disposable handle.
 */
using Microsoft.Maui.Controls;
using System;
using System.IO;

namespace MauiLibrary.Dependency
{
    public interface IManagerToast
    {
        IDisposable ToastImage(VisualElement element, Stream stream, string message);
    }
}
