namespace MauiLibraryNfc;

/// <summary>
/// Reports whether the handler is currently listening for tags.
/// </summary>
public delegate void TagListeningStatusChangedEventHandler(bool isListening);

/// <summary>
/// Fired for each detected tag, with its device wrapper.
/// </summary>
public delegate void TagDiscoveredEventHandler(INfcDevice tagInfo);

public interface INfcHandler
{
    event TagListeningStatusChangedEventHandler? OnTagListeningStatusChanged;
    event TagDiscoveredEventHandler? OnTagDiscovered;

    /// <summary>
    /// Indicate if nfc is supported by the device
    /// </summary>
    public bool IsSupported { get; }

    /// <summary>
    /// Indicate if nfc hardware is currently available on the device
    /// </summary>
    public bool IsAvailable { get; }

    /// <summary>
    /// Indicate if nfc function is currently enabled on the device
    /// </summary>
    public bool IsEnabled { get; }

    /// <summary>
    /// Start to listen for nfc tag
    /// On IOS, this method must be call from an user interaction
    /// </summary>
    /// <param name="alertMessage">Message that IOS will display to invite user to aproch his device</param>
    public void Start(string alertMessage);
    
    /// <summary>
    /// Stops listening for tags. The overload takes a message to show when stopping.
    /// </summary>
    public void Stop();
    public void Stop(string message);

    /// <summary>
    /// Method to call if we want to enable nfc 
    /// </summary>
    public void EnableNfc();

    /// <summary>
    /// Permit to register a function to get logs
    /// </summary>
    public void SetLogs(Action<string> logInfo);
}
