/*
 * Checks, for each sensor family's configuration class, what Write returns after Update has loaded
 * a parameter object. When the values pass, the result is ok and carries that same object. When
 * they fail, the result is not ok and its ErrorMessage equals the expected resource text.
 * InlineData carries only the resource property name, and the text is read at run time. The LLS
 * families share one parameter builder and vary only the field under test.
 */
using System.Reflection;
using global::BelleVan.Resources.Strings;
using global::BelleVan.ViewModels.Configurations;
using JalroLio;
using JalroLio.DevicesParam;
using PrineraConsts;

namespace BelleVan.Tests.BelleVan;

/// <summary>
/// ConfigurationPage writes what Write() returns, or shows its error message instead.
/// </summary>
public class ConfigurationTests
{
    /// <summary>
    /// Reads a static string property by name through reflection. NonPublic is included so the
    /// lookup works whether the property is public or internal. With a misspelt name, GetProperty
    /// returns null and the null-forgiving access throws, so the test fails instead of comparing
    /// against null.
    /// </summary>
    private static string Text(Type resources, string name) =>
        (string)resources.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!.GetValue(null)!;

    /// <summary>
    /// The parameters are loaded with Update and then Write is called, so the result reflects the
    /// values just loaded. A null error means success, and Assert.Same then requires Write to
    /// return the very object passed in.
    /// </summary>
    private static void AssertWrite(LsConfigurationBase configuration, DeviceBaseParam param, string? error)
    {
        configuration.Update(param);
        var result = configuration.Write();

        if (error == null)
        {
            Assert.True(result.IsOk);
            Assert.Same(param, result.DeviceBaseParam);
        }
        else
        {
            Assert.False(result.IsOk);
            Assert.Equal(error, result.ErrorMessage);
        }
    }

    /// <summary>
    /// Output range is fixed at 0..1023 for every LLS case. Callers pass both frequencies and the
    /// full and empty calibration points, which are 100 and 4000 unless they are under test.
    /// </summary>
    private static DeviceLlsParam Lls(int freqFull, int freqEmpty, uint full, uint empty) => new()
    {
        freqFullTank = freqFull, freqEmptyTank = freqEmpty, fullTank = full, emptyTank = empty,
        rangeOutEmpty = 0, rangeOutFull = 1023,
    };

    /// <summary>
    /// AGLS accepts 1000 and 200 but rejects a full-tank frequency of 50 with the invalid full-tank
    /// frequency message.
    /// </summary>
    [Theory]
    [InlineData(1000, 200, null)]
    [InlineData(50, 200, nameof(AGResources.StringInvalidFullTankFrequency))]
    public void Agls_FrequenciesWithin100To3000(int freqFull, int freqEmpty, string? error) =>
        AssertWrite(new AGLSConfiguration(new IndividualSensorSettings()), Lls(freqFull, freqEmpty, 100, 4000),
            error == null ? null : Text(typeof(AGResources), error));

    /// <summary>
    /// PRINERA rejects equal full and empty frequencies (700 and 700) with the equal-frequency
    /// message, while 1000 against 200 passes.
    /// </summary>
    [Theory]
    [InlineData(1000, 200, null)]
    [InlineData(700, 700, nameof(AGResources.StringEmptyTankFrequencyCantBeEqual))]
    public void Prinera_FrequenciesDiffer(int freqFull, int freqEmpty, string? error) =>
        AssertWrite(new PRINERAConfiguration(new IndividualSensorSettings()), Lls(freqFull, freqEmpty, 100, 4000),
            error == null ? null : Text(typeof(AGResources), error));

    /// <summary>
    /// LSWL rejects equal calibration points (4000 and 4000) with the incorrect calibration
    /// message, while full 100 against empty 4000 passes.
    /// </summary>
    [Theory]
    [InlineData(100u, 4000u, null)]
    [InlineData(4000u, 4000u, nameof(AGResources.StringIncorretEmptyFullTankCalibration))]
    public void Lswl_CalibrationPointsDiffer(uint full, uint empty, string? error) =>
        AssertWrite(new LSWLConfiguration(new IndividualSensorSettings()), Lls(1000, 200, full, empty),
            error == null ? null : Text(typeof(AGResources), error));

    [Theory]
    [InlineData(20, 10, true)]
    [InlineData(10, 20, false)]
    public void Amwl_OutRangeUpperAboveLower(short up, short down, bool valid)
    {
        // AMWL output 1 in OutRange mode: upper 20 over lower 10 passes, and 10 under 20 fails.
        // The expected error is the output-1 message and the threshold message joined by one
        // space.
        var param = new DeviceAngleParam { OutputMode1 = DeviceAngleOutputMode.OutRange, LevelUp1 = up, LevelDown1 = down };

        AssertWrite(new AMWLConfiguration(new IndividualSensorSettings()), param, valid ? null :
            $"{AGResourcesTkam.StringIncorrectSettingsOutput1} {AGResourcesTkam.StringLowerThresholdMustNotExceedUpperThreshold}");
    }

    [Theory]
    [InlineData(90, 30, true)]
    [InlineData(30, 30, false)]
    public void Mkwl_OutRangeUpperAboveLower(short up, short down, bool valid)
    {
        // MKWL takes its output message from AGResourcesTklb but the threshold text from
        // AGResourcesTkam. 90 over 30 passes, while 30 and 30 fails, so an upper threshold equal
        // to the lower one counts as invalid here.
        var param = new DeviceMarkerParam { OutputMode = DeviceAngleOutputMode.OutRange, LevelUp = up, LevelDown = down };

        AssertWrite(new MKWLConfiguration(new IndividualSensorSettings()), param, valid ? null :
            $"{AGResourcesTklb.StringIncorrectSettingsOutput} {AGResourcesTkam.StringLowerThresholdMustNotExceedUpperThreshold}");
    }
}
