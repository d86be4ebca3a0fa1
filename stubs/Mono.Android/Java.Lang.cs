// Stand-in for Mono.Android's Java.Lang: the base object, threads and exceptions.
namespace Java.Lang;

public class Object : IDisposable, Android.Runtime.IJavaObject
{
    /// <summary>The handle of the Java peer; the stand-in's objects are their own peers.</summary>
    public IntPtr Handle { get; private set; } = new IntPtr(1);

    public virtual void Dispose() => Handle = IntPtr.Zero;
}

public class Thread : Object
{
    [ThreadStatic] static Thread? _current;

    readonly System.Threading.Thread _thread;

    Thread(System.Threading.Thread thread) => _thread = thread;

    public static Thread CurrentThread() => _current ??= new Thread(System.Threading.Thread.CurrentThread);

    public string? Name => _thread.Name;

    public override bool Equals(object? obj) => obj is Thread t && t._thread == _thread;

    public override int GetHashCode() => _thread.GetHashCode();

    public static bool operator ==(Thread? a, Thread? b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(Thread? a, Thread? b) => !(a == b);
}

/// <summary>
/// Derives straight from System.Exception, while in Mono.Android it derives from
/// Java.Lang.Throwable.
/// </summary>
public class Exception : System.Exception
{
    public Exception() { }
    public Exception(string? message) : base(message) { }
}

public class RuntimeException : Exception
{
    public RuntimeException() { }
    public RuntimeException(string? message) : base(message) { }
}

public class IllegalStateException : RuntimeException
{
    public IllegalStateException() { }
    public IllegalStateException(string? message) : base(message) { }
}
