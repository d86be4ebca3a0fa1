/*
 * Picks the row template for each settings item: ConfigurationHeaderCell for items of type HANDLE,
 * ConfigurationCell for every other item.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace JalroLioPages
{
    /// <summary>
    /// Chooses the header cell for HANDLE items and the value cell for every other item.
    /// </summary>
    public class ConfigurationTemplateSelector : DataTemplateSelector
    {

        /// <summary>
        /// Both templates are built once here and reused for every row; the setters allow them to
        /// be replaced after construction.
        /// </summary>
        public ConfigurationTemplateSelector()
        {
            ConfigurationCellTemplate = new DataTemplate(typeof(ConfigurationCell));
            ConfigurationHeaderCellTemplate = new DataTemplate(typeof(ConfigurationHeaderCell));
        }
      
        public DataTemplate ConfigurationCellTemplate { get; set; }

        public DataTemplate ConfigurationHeaderCellTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ConfigurationCellItem configurationCell)
            {
                if (configurationCell.configurationCellType == ConfigurationCellType.HANDLE)
                {
                    return ConfigurationHeaderCellTemplate;
                }
                else
                {
                    return ConfigurationCellTemplate;
                }
            }

            // Objects that are not ConfigurationCellItem also get the value-cell template rather
            // than null.
            return ConfigurationCellTemplate;
        }
    }
}
