/*
 * Shows one marker picture, scaled to fit inside a 30-pixel margin with its aspect ratio kept, and
 * centred in the view. The picture loads asynchronously through ContentManager. Until it arrives,
 * or if no stream comes back, paints only clear the canvas.
 */
using BelleVan.Classes;

namespace BelleVan.SKControls
{
    public class MarkerControl : BaseControlCanvasView
    {
        private const int offsetX = 30;
        private const int offsetY = 30;

        private SkiaSharp.SKBitmap bitmapMarker;

        private SkiaSharp.SKRect source;

        public MarkerControl()
        {
            ContentManager contentManager = new ContentManager();

            // The continuation runs on the synchronization context current in the constructor, so
            // the bitmap is stored and the redraw requested on that thread.
            contentManager.GetMarkerImage().ContinueWith(r => {
                System.IO.Stream stream = r.Result;
                if (stream != null)
                {
                    bitmapMarker = SkiaSharp.SKBitmap.Decode(stream);
                    source = new SkiaSharp.SKRect(0, 0, bitmapMarker.Width, bitmapMarker.Height);

                    InvalidateSurface();
                }
                else
                {
                    bitmapMarker = null;
                }
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OnPaintSurface(SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            SkiaSharp.SKRect dest;

            e.Surface.Canvas.Clear();

            if (bitmapMarker != null)
            {
                float hRect = e.Info.Height - offsetY * 2;
                float wRect = e.Info.Width - offsetX * 2;

                float hRatio = hRect / bitmapMarker.Height;
                float wRatio = wRect / bitmapMarker.Width;

                // The side with spare room is shrunk to the picture's proportions. Example: a
                // 300x200 canvas gives 240x140 of room. A 100x100 picture then has ratios 1.4
                // (height) and 2.4 (width), so the width becomes 140.
                if (hRatio > wRatio)
                {
                    hRect = bitmapMarker.Height * wRatio;
                }
                else
                {
                    wRect = bitmapMarker.Width * hRatio;
                }

                float halfH = hRect / 2;
                float halfW = wRect / 2;

                float centerY = e.Info.Height / 2f;
                float centerX = e.Info.Width / 2f;

                // The destination rectangle is centred on the canvas, so the spare room is split
                // evenly on both sides.
                dest = new SkiaSharp.SKRect(centerX - halfW, centerY - halfH, centerX + halfW, centerY + halfH);
                e.Surface.Canvas.DrawBitmap(bitmapMarker, source, dest);
            }
        }
    }
}
