/*
 * Lets a view read a delay through a getter as text, check it against 0 to 999, and write it back
 * through a setter.
 */
namespace BelleVan.Classes.AngleMeter;

internal class DelayParamItemConfigurationOutput : BaseParamItemConfigurationOutput
{
	internal string GetDelay => _getDelay().ToString()!;
	internal bool IsValid => Validate(_getDelay()!);

	internal DelayParamItemConfigurationOutput(Action<ushort> setDelay,
		Func<ushort> getDelay)
	{
		SetDelay = setDelay;
		_getDelay = getDelay;
	}

	/// <summary>
	/// A ushort is never negative, so only values above 999 fail.
	/// </summary>
	internal Func<ushort, bool> Validate = delay => 0 <= delay && delay <= 999;
	internal Action<ushort> SetDelay;

	private Func<ushort> _getDelay;
}
