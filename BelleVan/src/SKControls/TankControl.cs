/*
 * Draws a tank image scaled to fit the canvas inside a 20-pixel margin, then overlays a
 * translucent yellow rectangle whose height follows a fill percentage. The image loads
 * asynchronously from the constructor and triggers a redraw once decoded; until then painting only
 * clears the canvas. SetPercentLevel stores the percentage and requests a repaint only when it
 * changes.
 */
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using BelleVan.Classes;

namespace BelleVan.SKControls
{
    public class TankControl : BaseControlCanvasView
    {
        /// <summary>
        /// Offsets are in source-bitmap pixels measured from the image centre and are multiplied by
        /// the draw scale, so the fill stays aligned with the tank at any size; tbLevel is the fill
        /// height at 100 percent.
        /// </summary>
        private const int leftOffset = -352;
        private const int topOffset = -395;
        private const int rightOffset = 306;
        private const int bottomOffset = 461;
        private const int tbLevel = 856;
        private const int offsetX = 20;
        private const int offsetY = 20;

        private SKBitmap bitmapTank;
        private SKRect source;
        private int percent;
        private int percent0;
        /// <summary>
        /// Alpha of 90 keeps the tank image visible through the fill.
        /// </summary>
        private SKColor colorFuel = new SKColor(255, 204, 0, 90);

        public TankControl()
        {
            ContentManager contentManager = new ContentManager();
            // The continuation runs on the captured synchronization context, so the bitmap
            // assignment and InvalidateSurface happen on that context.
            contentManager.GetTankImage().ContinueWith((r) =>
            {
                Stream stream = r.Result;
                if (stream != null)
                {
                    bitmapTank = SKBitmap.Decode(stream);
                    source = new SKRect(0, 0, bitmapTank.Width, bitmapTank.Height);
                    InvalidateSurface();
                }
                else
                {
                    bitmapTank = null;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            e.Surface.Canvas.Clear();
            if (bitmapTank != null)
            {
                float preferredHeight = e.Info.Height - 20 * 2;
                float preferredWidth = e.Info.Width - 20 * 2;

                float scaleH = preferredHeight / bitmapTank.Height;
                float scaleW = preferredWidth / bitmapTank.Width;
                float scale;

                // Uses the smaller scale to keep the aspect ratio: a 440x240 canvas gives 400x200,
                // and a 200x200 bitmap gives scaleH 1 and scaleW 2, so the else branch sets the
                // width to 200 and the scale to 1.
                if (scaleH > scaleW)
                {
                    preferredHeight = bitmapTank.Height * scaleW;
                    scale = scaleW;
                }
                else
                {
                    preferredWidth = bitmapTank.Width * scaleH;
                    scale = scaleH;
                }

                float halfPreferredHeight = preferredHeight / 2;
                float halfPreferredWidth = preferredWidth / 2;

                float preferredCenterY = e.Info.Height / 2f;
                float preferredCenterX = e.Info.Width / 2f;

                SKRect dest = new SKRect(
                    preferredCenterX - halfPreferredWidth,
                    preferredCenterY - halfPreferredHeight,
                    preferredCenterX + halfPreferredWidth,
                    preferredCenterY + halfPreferredHeight
                );
                e.Surface.Canvas.DrawBitmap(bitmapTank, source, dest);

                // Values above 100 draw a full tank; zero or negative values draw no fill.
                float percentFloat = percent > 100 ? 1 : ((float)percent / 100);

                if (percentFloat > 0)
                {
                    float topRightX = preferredCenterX + (rightOffset * scale);
                    float topRightY = preferredCenterY + (bottomOffset * scale);

                    float topLeftX = preferredCenterX + (leftOffset * scale);
                    // The fill grows upward from the scaled bottom offset; at scale 0.5 and 50
                    // percent the height is 856 * 0.5 * 0.5 = 214, and topLeftW holds the top Y.
                    float topLeftH = tbLevel * scale * percentFloat;
                    float topLeftW = topRightY - topLeftH;

                    e.Surface.Canvas.DrawRect(
                        new SKRect(
                            topLeftX,
                            topLeftW,
                            topRightX,
                            topRightY
                        ),
                        new SKPaint()
                        {
                            Style = SKPaintStyle.Fill,
                            Color = colorFuel
                        });

                }
            }
        }

        /// <summary>
        /// percent0 starts at 0, so a first call with 0 returns false and does not redraw.
        /// </summary>
        internal bool SetPercentLevel(int percent)
        {
            this.percent = percent;
            if (percent0 != percent)
            {
                percent0 = percent;
                InvalidateSurface();
                return true;
            }
            return false;
        }
    }
}
