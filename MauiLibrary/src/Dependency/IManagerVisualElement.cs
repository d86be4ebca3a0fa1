/*
 * Platform contract returning a floating-point rectangle for a view within a given content page.
 */
using System.Drawing;
using Microsoft.Maui.Controls;
using MauiVisualElement = Microsoft.Maui.Controls.VisualElement;

namespace MauiLibrary.Dependency
{
    public interface IManagerVisualElement
    {
        RectangleF GetCoordinates(MauiVisualElement view, ContentPage contentPage);
    }
}
