// Stand-in for Mono.Android's Android.Views.InputMethods.
namespace Android.Views.InputMethods;

public class InputMethodManager : Java.Lang.Object
{
}
