/*
 * Shared settings for parameter items: a length limit defaulting to 3 and bottom labels.
 */
namespace BelleVan.Classes.AngleMeter;

internal class BaseParamItemConfigurationOutput
{
	internal int MaxLength = 3;

	internal string[] LabelBottom = null!;
}
