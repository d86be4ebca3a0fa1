using BelleVan.Host;
using Plugin.BLE.Simulation;

// Starts the app as Android does, places the simulated sensors of the given file in radio range
// and prints the first screen once the scan has found them.
//   dotnet run --project host/BelleVan.Host -- host/sensors.json [--keep] [--bluetooth-off]
var file = args.FirstOrDefault(a => !a.StartsWith("--"));
if (file == null)
{
    Console.Error.WriteLine("usage: BelleVan.Host <sensors.json> [--keep] [--bluetooth-off]");
    return 2;
}
var sensors = SensorSpec.Load(file).Select(s => s.Create()).ToList();
Radio.BluetoothOn = !args.Contains("--bluetooth-off");
foreach (var sensor in sensors)
    sensor.Place();

AndroidPhone.Start();
var screen = AndroidPhone.WaitForScreen(s => s.Rows.Count >= (Radio.BluetoothOn ? sensors.Count : 0), TimeSpan.FromSeconds(30));
// A sensor may send its values in turns (an LSWL its level, then its battery): wait until the list holds still.
for (var shown = ""; shown != screen.ToString(); screen = AndroidPhone.ReadScreen())
{
    shown = screen.ToString();
    Thread.Sleep(1000);
}
Console.WriteLine(screen);

if (args.Contains("--keep"))
{
    // Prints the screen again whenever it changes, until the process is stopped.
    while (true)
    {
        await Task.Delay(1000);
        var next = AndroidPhone.ReadScreen();
        if (next.ToString() != screen.ToString())
            Console.WriteLine(screen = next);
    }
}
return 0;
