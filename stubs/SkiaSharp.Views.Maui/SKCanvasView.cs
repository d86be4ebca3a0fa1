// Stand-in for SkiaSharp.Views.Maui (package): SKCanvasView draws on a raster SKSurface of the view's size.
namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
    {
        public SKSurface Surface { get; } = surface;
        public SKImageInfo Info { get; } = info;
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        /// <summary>What the last paint drew, or null before the view has a size.</summary>
        public SKImage? LastImage { get; private set; }

        /// <summary>Repaints now: OnPaintSurface on a new raster surface of Width x Height pixels (density 1).</summary>
        public void InvalidateSurface()
        {
            int width = (int)Math.Round(Width), height = (int)Math.Round(Height);
            if (width <= 0 || height <= 0)
                return;
            var info = new SKImageInfo(width, height);
            using var surface = SKSurface.Create(info);
            OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            var old = LastImage;
            LastImage = surface.Snapshot();
            old?.Dispose();
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
        }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>No handler to register: the view paints itself on a raster surface.</summary>
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
