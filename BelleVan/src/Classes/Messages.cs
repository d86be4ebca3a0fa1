using CommunityToolkit.Mvvm.Messaging.Messages;

namespace BelleVan.Classes
{
    /// <summary>
    /// Sent when a flyout menu page opens; Value is the page title.
    /// </summary>
    public class MessageCallItemMainMenu : ValueChangedMessage<string>
    {
        public MessageCallItemMainMenu(string title) : base(title) { }
    }

    /// <summary>
    /// Sent when a sensor activated over NFC is ready for a Bluetooth connection; Value is its
    /// serial name, the NameLLS the scan reports.
    /// </summary>
    public class MessageSuccessConfigureNfc : ValueChangedMessage<string>
    {
        public MessageSuccessConfigureNfc(string serialName) : base(serialName) { }
    }
}
