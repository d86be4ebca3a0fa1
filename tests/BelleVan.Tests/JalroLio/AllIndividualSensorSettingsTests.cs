using JalroLio;

namespace BelleVan.Tests.JalroLio;

public class AllIndividualSensorSettingsTests
{
    [Fact]
    public void PastThirtyOneSensors_TheOldestNameMakesRoomForTheNewOne()
    {
        var all = new AllIndividualSensorSettings();
        for (int i = 0; i < 32; i++)
            all.AddEdit($"S{i}", new IndividualSensorSettings { password = $"pass{i:d4}" });

        Assert.Equal(31, all.dictionarySettings.Count);
        Assert.Equal("testtest", all.Get("S0").password);
        Assert.Equal("pass0031", all.Get("S31").password);
    }
}
