/*
 * Event data that pairs the keyDownUp flag with the volume button type it refers to.
 */
using System;
namespace MauiLibrary;


public class VolumeUpDownEventArgs : EventArgs
{
    public bool keyDownUp;
    public TypeVolumeButton typeVolumeButton;

    public VolumeUpDownEventArgs()
    {

    }
    public VolumeUpDownEventArgs(bool keyDownUp, TypeVolumeButton typeVolumeButton)
    {
        this.keyDownUp = keyDownUp;
        this.typeVolumeButton = typeVolumeButton;
    }
}
