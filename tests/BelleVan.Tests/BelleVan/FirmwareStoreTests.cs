/*
 * Saves a firmware image through FirmwareStoreItem and loads it back from the path that SaveToFile
 * reports in Message. Every header field and the image bytes must survive the round trip.
 * ParamHeaderFileFw must reject file names that do not follow the stored pattern. The rejected
 * names show that pattern: version, type, length, CRC and time, joined by underscores.
 */
using FrimwareTools.Server;
using global::BelleVan.Classes.LoaderFws;
using PrineraConsts;

namespace BelleVan.Tests.BelleVan;

public class FirmwareStoreTests
{
    [Fact]
    public async Task StoredImageIsReadBackFromItsFileName()
    {
        // The returned folder is not used. The call only makes sure an activity, and with it the
        // app's files folder, exists before the store writes.
        AndroidFiles.FilesDir();
        var check = new ResultCheckFwWithCommand
        {
            ResultCheckFw = new ResultCheckFw { VersionFw = "AMWL-02.07", LenghtFw = 3, CrcFw = 4000000000, TimeT = 1700000000 },
            Command = TypeComand.FwControl_CheckFwV,
        };
        var stored = new FirmwareStoreItem(check, new ResultLoadFw { ArrayFw = new byte[] { 1, 2, 3 } });

        var saved = await stored.SaveToFile();
        Assert.False(saved.IsError, saved.Message);
        try
        {
            var loaded = new FirmwareStoreItem();
            // A fresh item is filled only from the saved path, so every assertion below tests what
            // LoadFromFile recovers.
            var result = await loaded.LoadFromFile(saved.Message);

            Assert.False(result.IsError, result.Message);
            Assert.Equal("AMWL-02.07", loaded.VersionFw);
            // The FwControl_CheckFwV command is stored as the Control type, and "AMWL-02.07" is
            // split into prefix AMWL and number 207.
            Assert.Equal(nameof(TypeVersionFw.Control), loaded.TypeVersion);
            Assert.Equal(3, loaded.LenghtFw);
            Assert.Equal(4000000000u, loaded.CrcFw);
            Assert.Equal(1700000000u, loaded.TimeT);
            Assert.Equal(TypePrefixFw.AMWL, loaded.PrefixFW);
            Assert.Equal(207, loaded.NumberFW);
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded.ArrayFw);
            // Equals compares the loaded item with the original check result it was built from.
            Assert.True(loaded.Equals(check));
        }
        finally
        {
            // Deleting in finally keeps a failed assertion from leaving the image in the files
            // folder.
            File.Delete(saved.Message);
        }
    }

    [Theory]
    [InlineData("AMWL-02.07_Control_3_4000000000")]
    [InlineData("AMWL-02.07_Nightly_3_4000000000_1700000000")]
    [InlineData("AMWL-02.07_Control_-3_4000000000_1700000000")]
    [InlineData("readme")]
    public void ForeignFileNameIsRefused(string fileName)
    {
        // The four refused names are: one lacking the time field, one with the unknown type
        // "Nightly", one with a negative length, and one with no fields at all.
        Assert.Throws<FormatException>(() => new ParamHeaderFileFw(fileName));
    }
}
