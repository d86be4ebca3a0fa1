/*
 * Draws a tilt indicator. A background picture for a sensor type is scaled to fit the view with a
 * margin and centred, and a spot picture is placed over it according to the stored roll and
 * tangage. Both pictures load asynchronously through ContentManager. Each continuation stores the
 * decoded bitmap with its full source rectangle and requests a redraw. SetAngle changes the angles
 * and repaints only when they differ.
 */
using BelleVan.Classes;
using PrineraConsts;

namespace BelleVan.SKControls
{
    public class AngleControl : BaseControlCanvasView
    {
        /// <summary>
        /// Margin in canvas pixels left free on each side when the background picture is fitted.
        /// </summary>
        private const int offsetX = 30;
        private const int offsetY = 30;

        private SkiaSharp.SKBitmap bitmapAngle;
        private SkiaSharp.SKBitmap bitmapSpot;

        private SkiaSharp.SKRect sourceAngle;
        private SkiaSharp.SKRect sourceSpot;

        /// <summary>
        /// Last angles accepted by SetAngle. Both start at 0, which puts the spot at the picture
        /// centre.
        /// </summary>
        private int roll0;
        private int tangage0;

        const int offsetCenterX = 0;
        const int offsetCenterY = 0;
        private const int leftOffset = -250;
        private const int topOffset = -250;
        private const int rightOffset = 250;
        private const int bottomOffset = 250;


		public AngleControl() : base()
		{
			// The PRINERA picture is loaded first. A later Init call can load another sensor type's
			// picture.
			Init(TypePrefixFw.PRINERA);

			ContentManager contentManager = new ContentManager();

            // The spot picture is loaded only here, and it is kept for the control's lifetime.
            // FromCurrentSynchronizationContext needs a synchronization context on the
            // constructing thread, usually the UI thread. The continuation runs there, so the
            // field is set and the redraw requested on that thread.
            contentManager.GetSpotImage().ContinueWith(r => {
                
				System.IO.Stream stream = r.Result;
                if (stream != null)
                {
                    bitmapSpot = SkiaSharp.SKBitmap.Decode(stream);
                    sourceSpot = new SkiaSharp.SKRect(0, 0, bitmapSpot.Width, bitmapSpot.Height);
                    InvalidateSurface();
                }
                else
                {
                    bitmapSpot = null;
                }
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Can be called again to switch the background to another sensor type. The spot picture
        /// and the angles are left as they are.
        /// </summary>
        internal void Init(TypePrefixFw prefixFw)
        {
            // The old bitmap is disposed and cleared right away. Until the new load finishes,
            // nothing is drawn.
            bitmapAngle?.Dispose();
            bitmapAngle = null;
            ContentManager contentManager = new ContentManager();

            contentManager.GetAngleImage(prefixFw).ContinueWith(r => {

                System.IO.Stream stream = r.Result;
                if (stream != null)
                {
                    bitmapAngle = SkiaSharp.SKBitmap.Decode(stream);
                    sourceAngle = new SkiaSharp.SKRect(0, 0, bitmapAngle.Width, bitmapAngle.Height);
                    InvalidateSurface();
                }
                else
                {
                    bitmapAngle = null;
                }
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OnPaintSurface(SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            SkiaSharp.SKRect dest;

            e.Surface.Canvas.Clear();

            if (bitmapAngle != null)
            {
				// Fits the picture inside the margins and keeps its aspect ratio, because the
				// smaller of the two ratios wins. Example: a 600x800 canvas gives 540x740 of room.
				// A 500x500 picture then has wRatio 1.08 and hRatio 1.48, so both sides become 540
				// and ratio is 1.08.
				float hRect = e.Info.Height - offsetY * 2;
				float wRect = e.Info.Width - offsetX * 2;

				float hRatio = hRect / bitmapAngle.Height;
				float wRatio = wRect / bitmapAngle.Width;

				float ratio;
				if (hRatio > wRatio)
				{
					hRect = bitmapAngle.Height * wRatio;
					ratio = wRatio;
				}
				else
				{
					wRect = bitmapAngle.Width * hRatio;

					ratio = hRatio;
				}
				
                float halfH = hRect / 2;
                float halfW = wRect / 2;

                float centerY = e.Info.Height / 2f;
                float centerX = e.Info.Width / 2f;

                dest = new SkiaSharp.SKRect(centerX - halfW, centerY - halfH, centerX + halfW, centerY + halfH);
                e.Surface.Canvas.DrawBitmap(bitmapAngle, sourceAngle, dest);

                // Angles outside -90..90 hide the spot instead of pinning it to the edge.
                if (bitmapSpot != null && roll0 >= -90 && roll0 <= 90 && tangage0 >= -90 && tangage0 <= 90)
                {
                    float halfHRect = (bitmapSpot.Height * ratio) / 2;
                    float halfWRect = (bitmapSpot.Width * ratio) / 2;

                    // The ±250 box is measured in background-picture pixels around the picture
                    // centre. Scaling it by the same ratio keeps it aligned with the drawn
                    // picture.
                    float rightRect = rightOffset * ratio + centerX;
                    float leftRect = leftOffset * ratio + centerX;
                    float topRect = topOffset * ratio + centerY;
                    float bottomRect = bottomOffset * ratio + centerY;

					// Roll maps linearly from the box's left edge at -90 to its right edge at 90.
					// Tangage maps from bottom to top, so a positive tangage moves the spot up.
					// Example with ratio 1.08 and centreX 300: roll 45 gives 540*45/180+300 = 435.
					float x = (rightRect - leftRect) * roll0 / 180  + (leftRect + rightRect)/2;
                    float y = (topRect - bottomRect) * tangage0 / 180 + (bottomRect + topRect) / 2;
                    
                    dest = new SkiaSharp.SKRect(x - halfWRect, y - halfHRect, x + halfWRect, y + halfHRect);
                    e.Surface.Canvas.DrawBitmap(bitmapSpot, sourceSpot, dest);
                }
            }
        }

        /// <summary>
        /// Returns true and repaints only when at least one angle differs from the stored values. A
        /// call with the current values returns false and draws nothing.
        /// </summary>
        internal bool SetAngle(int roll, int tangage)
        {
            if (roll0 != roll || tangage0 != tangage)
            {
                roll0 = roll;
                tangage0 = tangage;
				InvalidateSurface();
                return true;
            }

            return false;
        }
	}
}
