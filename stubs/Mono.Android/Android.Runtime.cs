// Stand-in for Mono.Android's Android.Runtime: Java peers and their casts.
namespace Android.Runtime;

public interface IJavaObject : IDisposable
{
    IntPtr Handle { get; }
}

public static class Extensions
{
    /// <summary>Casts a Java object to another of its interfaces or classes; null when it is none.</summary>
    public static TResult? JavaCast<TResult>(this IJavaObject? instance) where TResult : class, IJavaObject =>
        instance as TResult;
}

public enum JniHandleOwnership
{
    DoNotTransfer = 0,
    TransferLocalRef = 1,
    TransferGlobalRef = 2,
}
