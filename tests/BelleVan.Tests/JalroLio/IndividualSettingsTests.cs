using JalroLio;

namespace BelleVan.Tests.JalroLio;

public class IndividualSettingsTests
{
    [Fact]
    public void AFullStoreDropsTheOldestSensorForANewOne()
    {
        var all = new AllIndividualSensorSettings();
        for (int i = 0; i < 32; i++)
            all.AddEdit($"S{i}", new IndividualSensorSettings { password = $"pass{i:D4}" });

        Assert.Equal("testtest", all.Get("S0").password);
        Assert.Equal(("pass0001", "pass0030", "pass0031"), (all.Get("S1").password, all.Get("S30").password, all.Get("S31").password));
    }
}
