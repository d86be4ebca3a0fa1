/*
 * Fills AllIndividualSensorSettings with 32 distinct names in order, S0 to S31. The count stays at
 * 31, the first name added is evicted, and the two newest keep their values.
 */
using JalroLio;

namespace BelleVan.Tests.JalroLio;

public class AllIndividualSensorSettingsTests
{
    [Fact]
    public void AFullStoreEvictsTheOldestNameAndKeepsTheNewest()
    {
        var all = new AllIndividualSensorSettings();
        for (int i = 0; i < 32; i++)
            all.AddEdit("S" + i, new IndividualSensorSettings { vehicleNumber = "V" + i });

        Assert.Equal(31, all.dictionarySettings.Count);
        Assert.False(all.dictionarySettings.ContainsKey("S0"));
        Assert.Equal("V31", all.Get("S31").vehicleNumber);
        Assert.Equal("V30", all.Get("S30").vehicleNumber);
    }
}
