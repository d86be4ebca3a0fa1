using System;
using System.IO;

namespace MauiLibrary.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream from its current position to the end. Returns null when the stream is
        /// null or cannot be read.
        /// </summary>
        public static byte[]? ToByteArray(this Stream stream)
        {
            try
            {
                using var memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
            catch
            {
                return null;
            }
        }
    }
}
