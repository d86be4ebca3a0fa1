/*
 * Platform contract switching screen sleep on or off with one flag.
 */
namespace MauiLibrary.Dependency
{
    public interface IManagerScreenBright
    {
        void SleepScreen(bool isSleepScreen);
    }
}
