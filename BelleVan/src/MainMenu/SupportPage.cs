/*
 * Builds a page whose only content is one full-width button that, when tapped, runs
 * PrineraUtility.SendLogsToEmail; the title and button text come from the string resources.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using MauiLibrary;

namespace BelleVan.MainMenu
{
    /// <summary>
    /// The flyout "Support" screen: sends the app's log files to the support e-mail.
    /// </summary>
    public class SupportPage : BaseContentPage
    {
        public SupportPage()
        {
            Title = AGResources.StringSupport;
            BackgroundImageSource = "background_image.png";

            // The font size is read from the app resource ButtonFontSize, which has to be a double
            // or the cast throws.
            var bSendLogs = new AnimatedButton
            {
                TextButton = AGResources.StringSendLogs.ToUpper(),
                FontSize = (double)Application.Current!.Resources["ButtonFontSize"],
                HeightRequest = 40,
                Margin = new Thickness(4, 10, 4, 0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
            };
            bSendLogs.callback = PrineraUtility.SendLogsToEmail;
            Content = bSendLogs;
        }
    }
}
