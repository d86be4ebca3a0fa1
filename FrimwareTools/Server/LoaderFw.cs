using System;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace FrimwareTools.Server
{
    /// <summary>
    /// Client of the firmware server.
    /// GET {ServerAddress}firmware[?device=PREFIX] lists the images (of one device prefix) as a JSON array of
    /// {Name, VersionFw ("LSWL-03.14"), Type ("Release", "Beta", "Alfa", "Control", "HubMom1dol"), LenghtFw, CrcFw, TimeT};
    /// GET {ServerAddress}firmware/image?version=V&amp;type=T returns one image's bytes.
    /// CrcFw is the CRC-32 (IEEE 802.3) of the image, the one the device checks after loading.
    /// </summary>
    public class LoaderFw
    {
        /// <summary>
        /// Address of the firmware server; FIRMWARE_SERVER_URL when set, else this machine.
        /// </summary>
        public static string ServerAddress { get; set; } =
            Environment.GetEnvironmentVariable("FIRMWARE_SERVER_URL") ?? "http://127.0.0.1:5080/";

        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static readonly (TypeComand Command, string Type)[] _commandTypes =
        {
            (TypeComand.CmdLoadReleaseFw, "Release"),
            (TypeComand.CmdLoadBetaFw, "Beta"),
            (TypeComand.CmdLoadAlfaFw, "Alfa"),
            (TypeComand.FwControl_CheckFwV, "Control"),
            (TypeComand.FwHubMom1dol_CheckFwW, "HubMom1dol"),
        };

        private class ServerItem
        {
            public string Name { get; set; } = string.Empty;
            public string VersionFw { get; set; } = string.Empty;
            public string Type { get; set; } = string.Empty;
            public int LenghtFw { get; set; }
            public uint CrcFw { get; set; }
            public uint TimeT { get; set; }
        }

        /// <summary>
        /// Asks the server for the newest release, beta and alpha image of the device's prefix
        /// (deviceFwVersion as "LSWL-03.12"); each is offered only if its number is above the device's.
        /// </summary>
        public async Task<ResultCheckAllFw> CheckFw(string deviceFwVersion, CancellationToken token)
        {
            string prefix = GetPrefix(deviceFwVersion);
            int number = GetNumber(deviceFwVersion);
            List<ServerItem> items;
            try
            {
                items = await GetList("firmware?device=" + Uri.EscapeDataString(prefix), token);
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                return new ResultCheckAllFw
                {
                    ReleaseFw = ResultCheckFw.Error(ex.Message, true),
                    BetaFw = ResultCheckFw.Error(ex.Message, true),
                    AlfaFw = ResultCheckFw.Error(ex.Message, true),
                };
            }

            ResultCheckFw Newest(TypeComand command)
            {
                string type = TypeFromCommand(command);
                ServerItem? newest = items
                    .Where(i => i.Type == type && GetPrefix(i.VersionFw) == prefix)
                    .OrderByDescending(i => GetNumber(i.VersionFw))
                    .FirstOrDefault();
                if (newest == null)
                {
                    return ResultCheckFw.Error($"No {type} firmware for {prefix} on the server", false);
                }
                if (GetNumber(newest.VersionFw) <= number)
                {
                    return ResultCheckFw.Error($"No {type} firmware newer than {deviceFwVersion} on the server", false);
                }
                return ToResult(newest);
            }

            return new ResultCheckAllFw
            {
                ReleaseFw = Newest(TypeComand.CmdLoadReleaseFw),
                BetaFw = Newest(TypeComand.CmdLoadBetaFw),
                AlfaFw = Newest(TypeComand.CmdLoadAlfaFw),
            };
        }

        /// <summary>
        /// Lists every image on the server with the command that loads it. When the server cannot be
        /// asked, the list holds one entry whose result has IsError and IsErrorServer.
        /// </summary>
        public async Task<List<ResultCheckFwWithCommand>> CheckAllFw(CancellationToken token)
        {
            try
            {
                var items = await GetList("firmware", token);
                return items
                    .Where(i => _commandTypes.Any(c => c.Type == i.Type))
                    .Select(i => new ResultCheckFwWithCommand
                    {
                        ResultCheckFw = ToResult(i),
                        Command = _commandTypes.First(c => c.Type == i.Type).Command,
                    })
                    .ToList();
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                return new List<ResultCheckFwWithCommand>
                {
                    new ResultCheckFwWithCommand { ResultCheckFw = ResultCheckFw.Error(ex.Message, true), Command = TypeComand.CmdLoadReleaseFw }
                };
            }
        }

        /// <summary>
        /// Downloads the image that fw describes; an image whose length or CRC differs from fw is an error.
        /// </summary>
        public async Task<ResultLoadFw> LoadFw(TypeComand command, ResultCheckFw fw, CancellationToken token)
        {
            try
            {
                string query = $"firmware/image?version={Uri.EscapeDataString(fw.VersionFw)}&type={TypeFromCommand(command)}";
                using var response = await _httpClient.GetAsync(new Uri(new Uri(ServerAddress), query), token);
                if (!response.IsSuccessStatusCode)
                {
                    return new ResultLoadFw { IsError = true, Message = $"{(int)response.StatusCode} {response.ReasonPhrase}" };
                }
                byte[] array = await response.Content.ReadAsByteArrayAsync(token);
                if (array.Length != fw.LenghtFw || Crc32.HashToUInt32(array) != fw.CrcFw)
                {
                    return new ResultLoadFw { IsError = true, Message = $"Firmware {fw.VersionFw}: length or CRC does not match" };
                }
                return new ResultLoadFw { IsError = false, ArrayFw = array };
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                return new ResultLoadFw { IsError = true, Message = ex.Message };
            }
        }

        private static async Task<List<ServerItem>> GetList(string query, CancellationToken token)
        {
            using var response = await _httpClient.GetAsync(new Uri(new Uri(ServerAddress), query), token);
            response.EnsureSuccessStatusCode();
            string json = await response.Content.ReadAsStringAsync(token);
            return JsonSerializer.Deserialize<List<ServerItem>>(json) ?? new List<ServerItem>();
        }

        private static ResultCheckFw ToResult(ServerItem item)
        {
            return new ResultCheckFw
            {
                VersionFw = item.VersionFw,
                LenghtFw = item.LenghtFw,
                CrcFw = item.CrcFw,
                TimeT = item.TimeT,
            };
        }

        private static string TypeFromCommand(TypeComand command)
        {
            return _commandTypes.First(c => c.Command == command).Type;
        }

        // "LSWL-03.12": the prefix is the text before the first '-', the number is 3 * 100 + 12.
        private static string GetPrefix(string version)
        {
            int end = version.IndexOf('-');
            return end < 0 ? string.Empty : version.Substring(0, end);
        }

        private static int GetNumber(string version)
        {
            var arr = version.Substring(version.IndexOf('-') + 1).Split('.');
            return int.Parse(arr[0]) * 100 + int.Parse(arr[1]);
        }
    }
}
