using System.Drawing;
using MauiVisualElement = Microsoft.Maui.Controls.VisualElement;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public partial class DroidManagerVisualElement
    {
        /// <summary>
        /// Adds up the positions of the view and of each parent below the page, so the rectangle
        /// is measured from the page's top-left corner.
        /// </summary>
        public RectangleF GetCoordinates(MauiVisualElement view, ContentPage contentPage)
        {
            double x = 0, y = 0;
            for (Element element = view; element != null && element != contentPage; element = element.Parent)
            {
                if (element is MauiVisualElement visualElement)
                {
                    x += visualElement.X + visualElement.TranslationX;
                    y += visualElement.Y + visualElement.TranslationY;
                }
            }
            return new RectangleF((float)x, (float)y, (float)view.Width, (float)view.Height);
        }
    }
}
