using JalroLio;

namespace BelleVan.Classes
{
    /// <summary>
    /// The manual calibration table as it was last edited, kept in the settings so it survives a restart.
    /// </summary>
    public class ManualTareBackup
    {
        public TarePoint[] array;
    }
}
