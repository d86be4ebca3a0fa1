/*
 * Settings for manual tare entry; the constructor sets step 0, fix time 3, deviation 3, the ADC
 * table type and auto substitution off.
 */
namespace JalroLio;

public class ManualTareParam
{
	public int StepTareLits;
	public int TimeFix;
	public bool IsAutoSubstitution;
	public TypeValueTableTare typeValueTableTare;

	public int deviation;

	public ManualTareParam()
	{
		StepTareLits = 0;
		TimeFix = 3;
		IsAutoSubstitution = false;
		typeValueTableTare = TypeValueTableTare.ADC;
		deviation = 3;
	}
}
