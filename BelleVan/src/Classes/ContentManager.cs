using PrineraConsts;

namespace BelleVan.Classes
{
    /// <summary>
    /// Loads the app's sounds and pictures, shipped as embedded resources from Resources/Raw.
    /// Each method gives null when the asset is missing.
    /// </summary>
    internal class ContentManager
    {
        private const string PREFIX = "BelleVan.Resources.Raw.";

        internal Task<Stream> GetSound1() => Open("sound1.wav");
        internal Task<Stream> GetSound2() => Open("sound2.wav");
        internal Task<Stream> GetSound3() => Open("sound3.wav");
        internal Task<Stream> GetSound4() => Open("sound4.wav");

        internal Task<Stream> GetTankImage() => Open("tank.png");
        internal Task<Stream> GetReceiverImage() => Open("receiver.png");
        internal Task<Stream> GetMarkerImage() => Open("marker.png");
        internal Task<Stream> GetSpotImage() => Open("spot.png");

        /// <summary>
        /// The picture of the sensor type ("angle_lswl.png" for LSWL) when there is one, else the
        /// common "angle.png".
        /// </summary>
        internal async Task<Stream> GetAngleImage(TypePrefixFw prefixFw)
        {
            return await Open($"angle_{prefixFw.ToString().ToLowerInvariant()}.png").ConfigureAwait(false) ?? await Open("angle.png").ConfigureAwait(false);
        }

        private static Task<Stream> Open(string name)
        {
            return Task.Run(() => typeof(ContentManager).Assembly.GetManifestResourceStream(PREFIX + name));
        }
    }
}
