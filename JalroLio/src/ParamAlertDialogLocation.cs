/*
 * Holds a getter, a setter and a flag for a battery-optimization check.
 */
namespace JalroLio;

public class ParamAlertDialogLocation
{
	public Func< bool> getCheckBatteryOptimization;
	public Action<bool> setCheckBatteryOptimization;
	public bool IsOnlySpecialCheckBatteryOptimization;
}
