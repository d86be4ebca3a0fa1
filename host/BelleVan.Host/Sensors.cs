using System.Text.Json;
using SimulatedSensors;

namespace BelleVan.Host;

/// <summary>
/// A simulated sensor as the sensors file gives it: family (PRINERA, AGLS, LSWL, AMWL, MKWL,
/// RDWL), name, serial, PIN (encrypts its advert), firmware version and its family's values.
/// </summary>
public sealed record SensorSpec(string Family, string Name, int Serial, string? Pin = null, string? Version = null,
    int Level = 1000, int Roll = 0, int Pitch = 0, byte Group = 1)
{
    static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };

    /// <summary>Reads a JSON array of sensors.</summary>
    public static IReadOnlyList<SensorSpec> Load(string path) =>
        JsonSerializer.Deserialize<List<SensorSpec>>(File.ReadAllText(path), Options) ?? [];

    /// <summary>Creates the sensor; the family's default firmware version unless one is given.</summary>
    public SimSensor Create() => Family.ToUpperInvariant() switch
    {
        "PRINERA" or "AGLS" => Version == null ? new PrineraSensor(Name, Serial, pin: Pin, level: Level) : new PrineraSensor(Name, Serial, Version, Pin, Level),
        "LSWL" => Version == null ? new LswlSensor(Name, Serial, pin: Pin, level: Level) : new LswlSensor(Name, Serial, Version, Pin, Level),
        "AMWL" => Version == null ? new AmwlSensor(Name, Serial, pin: Pin, roll: Roll, pitch: Pitch) : new AmwlSensor(Name, Serial, Version, Pin, Roll, Pitch),
        "MKWL" => Version == null ? new MkwlSensor(Name, Serial, group: Group, pin: Pin) : new MkwlSensor(Name, Serial, Version, Group, Pin),
        "RDWL" => Version == null ? new RdwlSensor(Name, Serial) : new RdwlSensor(Name, Serial, Version),
        _ => throw new ArgumentException($"Unknown sensor family '{Family}'"),
    };
}
