/*
 * Runs LoaderFw against a FirmwareServer that serves a temporary folder of random images. CheckFw
 * reports, per channel, an image newer than the device version, and LoadFw downloads one and
 * compares it with the length and CRC-32 from the check. A channel with nothing newer is an error
 * but not a server error, and an unreachable server also sets IsErrorServer. ServerAddress is
 * static, so each test's constructor points it at that test's server.
 */
using System.IO.Hashing;
using FrimwareTools.Server;

namespace BelleVan.Tests.FrimwareTools;

// LoaderFw against the firmware server stand-in serving a temporary folder.
public class LoaderFwTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("fw").FullName;
    private readonly FirmwareServer.FirmwareServer _server;

    public LoaderFwTests()
    {
        // For a device at LSWL 03.12, the folder holds an older release (03.10), a newer release
        // (03.14), a beta (03.15) and an AGLS image. Each image has its own seed, so the contents
        // and CRCs differ.
        File.WriteAllBytes(Path.Combine(_folder, "LSWL-03.10_Release.bin"), Image(100, 1));
        File.WriteAllBytes(Path.Combine(_folder, "LSWL-03.14_Release.bin"), Image(300, 2));
        File.WriteAllBytes(Path.Combine(_folder, "LSWL-03.15_Beta.bin"), Image(257, 3));
        File.WriteAllBytes(Path.Combine(_folder, "AGLS-05.00_Release.bin"), Image(50, 4));
        _server = new FirmwareServer.FirmwareServer(_folder);
        LoaderFw.ServerAddress = _server.BaseAddress;
    }

    /// <summary>
    /// The server is stopped before the folder is deleted recursively.
    /// </summary>
    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_folder, true);
    }

    private static byte[] Image(int length, int seed)
    {
        var data = new byte[length];
        // A fixed seed makes Random produce the same bytes on every run.
        new Random(seed).NextBytes(data);
        return data;
    }

    [Fact]
    public async Task NewerReleaseAndBetaAreOfferedAndLoad()
    {
        var loader = new LoaderFw();
        ResultCheckAllFw all = await loader.CheckFw("LSWL-03.12", CancellationToken.None);

        Assert.False(all.ReleaseFw!.IsError);
        Assert.Equal("LSWL-03.14", all.ReleaseFw.VersionFw);
        Assert.False(all.BetaFw!.IsError);
        Assert.Equal("LSWL-03.15", all.BetaFw.VersionFw);
        byte[] beta = File.ReadAllBytes(Path.Combine(_folder, "LSWL-03.15_Beta.bin"));
        Assert.Equal(beta.Length, all.BetaFw.LenghtFw);
        Assert.Equal(Crc32.HashToUInt32(beta), all.BetaFw.CrcFw);
        // There is no Alfa image in the folder, so that channel is an error without being a server
        // error.
        Assert.True(all.AlfaFw!.IsError);
        Assert.False(all.AlfaFw.IsErrorServer);

        ResultLoadFw load = await loader.LoadFw(TypeComand.CmdLoadBetaFw, all.BetaFw, CancellationToken.None);
        Assert.False(load.IsError, load.Message);
        Assert.Equal(beta, load.ArrayFw);

        // An image replaced on the server after the check no longer matches its CRC.
        File.WriteAllBytes(Path.Combine(_folder, "LSWL-03.14_Release.bin"), Image(300, 9));
        // The replacement keeps the length at 300, so only the CRC comparison can reject it.
        load = await loader.LoadFw(TypeComand.CmdLoadReleaseFw, all.ReleaseFw, CancellationToken.None);
        Assert.True(load.IsError);
    }

    [Theory]
    [InlineData("LSWL-03.15")]
    [InlineData("LSWL-04.00")]
    public async Task NothingNewerIsNotAServerError(string deviceVersion)
    {
        // Version 03.15 equals the newest beta and 04.00 is above every image. Both yield errors,
        // so an equal version is not offered as newer.
        ResultCheckAllFw all = await new LoaderFw().CheckFw(deviceVersion, CancellationToken.None);

        Assert.True(all.ReleaseFw!.IsError);
        Assert.False(all.ReleaseFw.IsErrorServer);
        Assert.True(all.BetaFw!.IsError);
        Assert.False(all.BetaFw.IsErrorServer);
    }

    [Fact]
    public async Task ServerNotRunningIsAServerError()
    {
        // Stopping the server before any request makes both the check and the load fail to
        // connect.
        _server.Dispose();
        var loader = new LoaderFw();

        ResultCheckAllFw all = await loader.CheckFw("LSWL-03.12", CancellationToken.None);
        Assert.True(all.ReleaseFw!.IsError && all.ReleaseFw.IsErrorServer);
        Assert.True(all.BetaFw!.IsError && all.BetaFw.IsErrorServer);

        // Built by hand without a CRC, this result still fails to load because nothing answers.
        var fw = new ResultCheckFw { VersionFw = "LSWL-03.14", LenghtFw = 300 };
        Assert.True((await loader.LoadFw(TypeComand.CmdLoadReleaseFw, fw, CancellationToken.None)).IsError);
    }
}
