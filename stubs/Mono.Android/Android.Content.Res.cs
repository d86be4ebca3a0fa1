// Stand-in for Mono.Android's Android.Content.Res: configuration, colour lists and the app's resources.
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res;

public enum Orientation
{
    Undefined = 0,
    Portrait = 1,
    Landscape = 2,
}

public class Configuration : Java.Lang.Object
{
    public Orientation Orientation { get; set; } = Orientation.Portrait;
}

public class ColorStateList : Java.Lang.Object
{
    ColorStateList(Android.Graphics.Color color) => DefaultColor = color.ToArgb();

    public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);

    public int DefaultColor { get; }
}

/// <summary>
/// The app's resources. Ids are given out by name (the projects' Resource classes ask for them,
/// as an app's merged R class holds one id per name), and the files come from the assemblies'
/// embedded resources named "Android.Resources/&lt;type&gt;/&lt;file&gt;" (layout/*.xml, values/*.xml).
/// </summary>
public class Resources : Java.Lang.Object
{
    public const string ManifestPrefix = "Android.Resources/";

    static readonly Dictionary<(string type, string name), int> _ids = new();
    static readonly Dictionary<int, (string type, string name)> _names = new();
    static readonly Dictionary<string, int> _typeIndex = new();

    public static Resources System { get; } = new();

    /// <summary>The id of a resource by type ("layout", "id", "drawable", "color", "string") and name.</summary>
    public static int GetId(string type, string name)
    {
        lock (_ids)
        {
            if (_ids.TryGetValue((type, name), out var id))
                return id;
            if (!_typeIndex.TryGetValue(type, out var t))
                _typeIndex[type] = t = _typeIndex.Count + 1;
            id = 0x7f000000 | (t << 16) | (_ids.Count(k => k.Key.type == type) + 1);
            _ids[(type, name)] = id;
            _names[id] = (type, name);
            return id;
        }
    }

    /// <summary>The type and name of an id, as in "layout/editTextLayout".</summary>
    public string GetResourceName(int resId)
    {
        lock (_ids)
            return _names.TryGetValue(resId, out var n) ? n.type + "/" + n.name : throw new NotFoundException($"Resource ID #0x{resId:x}");
    }

    internal static (string type, string name) Lookup(int resId)
    {
        lock (_ids)
            return _names.TryGetValue(resId, out var n) ? n : throw new NotFoundException($"Resource ID #0x{resId:x}");
    }

    /// <summary>An embedded resource file of any loaded assembly, e.g. "layout/editTextLayout.xml".</summary>
    internal static XDocument? OpenXml(string relativePath)
    {
        foreach (var (assembly, name) in Files())
        {
            if (name == ManifestPrefix + relativePath)
            {
                using var stream = assembly.GetManifestResourceStream(name)!;
                return XDocument.Load(stream);
            }
        }
        return null;
    }

    static IEnumerable<(Assembly, string)> Files()
    {
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.IsDynamic)
                continue;
            foreach (var name in assembly.GetManifestResourceNames())
                if (name.StartsWith(ManifestPrefix, StringComparison.Ordinal))
                    yield return (assembly, name);
        }
    }

    /// <summary>The value of a values/*.xml entry such as &lt;color name="x"&gt; or &lt;string name="x"&gt;.</summary>
    static string Value(int resId, string expectedType)
    {
        var (type, name) = Lookup(resId);
        if (type != expectedType)
            throw new NotFoundException($"Resource ID #0x{resId:x} is a {type}, not a {expectedType}");
        foreach (var (assembly, file) in Files())
        {
            if (!file.StartsWith(ManifestPrefix + "values/", StringComparison.Ordinal))
                continue;
            using var stream = assembly.GetManifestResourceStream(file)!;
            var entry = XDocument.Load(stream).Root?.Elements(type).FirstOrDefault(e => (string?)e.Attribute("name") == name);
            if (entry != null)
                return entry.Value;
        }
        throw new NotFoundException($"{type}/{name}");
    }

    public string GetString(int resId) => Value(resId, "string");

    /// <summary>A colour as ARGB, from "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB".</summary>
    public int GetColor(int resId, Theme? theme = null) => ParseColor(Value(resId, "color"));

    internal static int ParseColor(string text)
    {
        var hex = text.Trim().TrimStart('#');
        if (hex.Length is 3 or 4)
            hex = string.Concat(hex.Select(c => new string(c, 2)));
        if (hex.Length == 6)
            hex = "FF" + hex;
        return unchecked((int)Convert.ToUInt32(hex, 16));
    }

    public class Theme : Java.Lang.Object
    {
    }

    public class NotFoundException : Java.Lang.RuntimeException
    {
        public NotFoundException(string? message) : base(message) { }
    }
}
