/*
 * Holds the small icon resource id handed in through the constructor.
 */
namespace JalroLio.Platforms.Android;

public class ParamBackgroundControl
{
    public int SmallIcon;

    public ParamBackgroundControl(int smallIcon)
    {
        SmallIcon = smallIcon;
    }
}
