/*
 * Shows the receiver picture, loaded once asynchronously through ContentManager. The picture is
 * fitted inside a 30-pixel margin with its proportions kept, and centred. Every paint clears the
 * canvas first, so nothing is drawn while the bitmap is null.
 */
using BelleVan.Classes;

namespace BelleVan.SKControls
{
    public class ReceiverControl : BaseControlCanvasView
    {
        private const int offsetX = 30;
        private const int offsetY = 30;

        private SkiaSharp.SKBitmap bitmapReceiver;

        private SkiaSharp.SKRect source;

        public ReceiverControl()
        {
            ContentManager contentManager = new ContentManager();

            // A null stream leaves the bitmap null and requests no redraw. The continuation is
            // marshalled to the synchronization context that was current when the constructor ran.
            contentManager.GetReceiverImage().ContinueWith(r => {
                System.IO.Stream stream = r.Result;
                if (stream != null)
                {
                    bitmapReceiver = SkiaSharp.SKBitmap.Decode(stream);
                    source = new SkiaSharp.SKRect(0, 0, bitmapReceiver.Width, bitmapReceiver.Height);

                    InvalidateSurface();
                }
                else
                {
                    bitmapReceiver = null;
                }
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OnPaintSurface(SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            SkiaSharp.SKRect dest;

            e.Surface.Canvas.Clear();

            if (bitmapReceiver != null)
            {
                // Example: a 400x1000 canvas gives 340x940 of room. A 200x100 picture then has
                // wRatio 1.7 and hRatio 9.4, so the height shrinks to 100*1.7 = 170.
                float hRect = e.Info.Height - offsetY * 2;
                float wRect = e.Info.Width - offsetX * 2;

                float hRatio = hRect / bitmapReceiver.Height;
                float wRatio = wRect / bitmapReceiver.Width;

                if (hRatio > wRatio)
                {
                    hRect = bitmapReceiver.Height * wRatio;
                }
                else
                {
                    wRect = bitmapReceiver.Width * hRatio;
                }

                float halfH = hRect / 2;
                float halfW = wRect / 2;

                float centerY = e.Info.Height / 2f;
                float centerX = e.Info.Width / 2f;

                // For that example the picture lands in (30,415)-(370,585), centred on (200,500).
                dest = new SkiaSharp.SKRect(centerX - halfW, centerY - halfH, centerX + halfW, centerY + halfH);
                e.Surface.Canvas.DrawBitmap(bitmapReceiver, source, dest);
            }
        }
    }
}
