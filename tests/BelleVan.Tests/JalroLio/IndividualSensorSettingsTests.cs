using JalroLio;

namespace BelleVan.Tests.JalroLio;

public class IndividualSensorSettingsTests
{
    [Fact]
    public void AFullStoreDropsTheOldestName()
    {
        var all = new AllIndividualSensorSettings();
        for (int i = 0; i < 31; i++)
            all.AddEdit("S" + i, new IndividualSensorSettings { password = "pass" + i });

        all.AddEdit("new", new IndividualSensorSettings { password = "newpass1" });
        all = AllIndividualSensorSettings.FromJsonString(all.ToJsonString());

        Assert.Equal("testtest", all.Get("S0").password);
        Assert.Equal("pass30", all.Get("S30").password);
        Assert.Equal("newpass1", all.Get("new").password);
    }
}
