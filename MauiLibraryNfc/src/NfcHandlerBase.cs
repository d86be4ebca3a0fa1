/*
 * Lets platform code report NFC events to subscribers: the two Call methods raise
 * OnTagListeningStatusChanged and OnTagDiscovered, then trace a line. When an event has no
 * subscriber, nothing is raised or traced. Both methods are virtual, so subclasses can replace
 * this.
 */
using System.Diagnostics;

namespace MauiLibraryNfc
{
    public class NfcHandlerBase
    {
        public event TagListeningStatusChangedEventHandler OnTagListeningStatusChanged;
        public event TagDiscoveredEventHandler OnTagDiscovered;

        public virtual void CallListeningStatusChanged(bool isListening)
        {
            if (OnTagListeningStatusChanged != null)
            {
                OnTagListeningStatusChanged(isListening);
                Trace.WriteLine($"NFC: CallListeningStatusChanged()\r");
            }
        }

        public virtual void CallOnTagDiscovered(INfcDevice tagInfo)
        {
            if (OnTagDiscovered != null)
            {
                OnTagDiscovered(tagInfo);
                Trace.WriteLine($"NFC: OnTagDiscovered({tagInfo.UidString})\r");
            }
        }
    }
}
