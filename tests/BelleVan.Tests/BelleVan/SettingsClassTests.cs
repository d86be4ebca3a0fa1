/*
 * Saves settings for two sensor names through SettingsClass and reads each back. Entries are kept
 * per name in one file in the app's files folder, and a name never saved comes back with defaults.
 * Each name carries a fresh GUID, so earlier runs' saved entries cannot match.
 */
using global::BelleVan.Classes;

namespace BelleVan.Tests.BelleVan;

public class SettingsClassTests
{
    [Fact]
    public void SettingsAreSavedAndReadBackPerSensorName()
    {
        string filesDir = AndroidFiles.FilesDir();
        string first = "LSWL-" + Guid.NewGuid().ToString("N");
        string second = "AMWL-" + Guid.NewGuid().ToString("N");

        var settings = SettingsClass.GetIndividualSensorSettings(first);
        settings.password = "pass1234";
        settings.vehicleNumber = "A123BC";
        SettingsClass.SaveIndividualSensorSettings(first, settings);
        // The second name starts from its own defaults, not from the edited first object, so its
        // vehicleNumber stays empty below.
        settings = SettingsClass.GetIndividualSensorSettings(second);
        settings.password = "other999";
        SettingsClass.SaveIndividualSensorSettings(second, settings);

        // A single file named FILE_NAME in the files folder holds both names.
        Assert.True(File.Exists(Path.Combine(filesDir, SettingsClass.FILE_NAME)));
        Assert.Equal("pass1234", SettingsClass.GetIndividualSensorSettings(first).password);
        Assert.Equal("A123BC", SettingsClass.GetIndividualSensorSettings(first).vehicleNumber);
        Assert.Equal("other999", SettingsClass.GetIndividualSensorSettings(second).password);
        Assert.Equal(string.Empty, SettingsClass.GetIndividualSensorSettings(second).vehicleNumber);
        // A name never saved gets the factory password.
        Assert.Equal("testtest", SettingsClass.GetIndividualSensorSettings("MKWL-" + Guid.NewGuid().ToString("N")).password);
    }
}
