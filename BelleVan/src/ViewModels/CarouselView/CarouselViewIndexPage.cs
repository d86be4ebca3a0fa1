using Microsoft.Maui.Controls;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Индекс страницы и Контент (части) для карусели
    /// </summary>
    public class CarouselViewIndexPage
    {
        /// <summary>
        /// Index gives this part's position in the carousel.
        /// </summary>
        internal CarouselViewIndexPage(int index)
        {
            Index = index;
        }

        /// <summary>
        /// Индекс страницы
        /// </summary>
        public int Index { get; set; }
    }
}
