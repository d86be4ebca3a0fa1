/*
 * Platform contract with paired calls switching keyboard scaling on and off.
 */
namespace MauiLibrary.Dependency
{
    public interface IManagerKeyboardScale
    {
        void KeyboardScaleOn();
        void KeyboardScaleOff();
    }
}
