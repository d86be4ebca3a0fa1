/*
 * Repaints a Skia canvas view each time layout gives it a new size, so its drawing is fitted
 * again.
 */
using SkiaSharp.Views.Maui.Controls;

namespace BelleVan.SKControls
{
    public class BaseControlCanvasView : SKCanvasView
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
