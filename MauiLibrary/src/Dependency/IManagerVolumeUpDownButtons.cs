/*
 * Platform contract to add and remove handlers for hardware volume up and down key events.
 */
using System;

namespace MauiLibrary.Dependency
{
    public interface IManagerVolumeUpDownButtons
    {
        void SubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler);
        void UnsubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler);
    }
}
