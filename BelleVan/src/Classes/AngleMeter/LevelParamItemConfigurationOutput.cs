/*
 * Lets a view read a level through a getter as text, check it against 0 to 999, and write it back
 * through a setter.
 */
namespace BelleVan.Classes.AngleMeter;

internal class LevelParamItemConfigurationOutput : BaseParamItemConfigurationOutput
{
	internal string GetLevel => _getLevel().ToString()!;
	internal bool IsValid => Validate(_getLevel()!);

	internal LevelParamItemConfigurationOutput(Action<short> setLevel,
		Func<short> getLevel)
	{
		SetLevel = setLevel;
		_getLevel = getLevel;
	}

	/// <summary>
	/// A short can be negative, so -1 fails here just as 1000 does.
	/// </summary>
	internal Func<short, bool> Validate = level => 0 <= level && level <= 999;
	internal Action<short> SetLevel;

	private Func<short> _getLevel;
}
