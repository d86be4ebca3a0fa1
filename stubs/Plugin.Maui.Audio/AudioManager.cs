// Stand-in for Plugin.Maui.Audio (package): players that "play" silently for the length of a WAV stream (0 s for other data).
namespace Plugin.Maui.Audio
{
    public class AudioPlayerOptions
    {
    }

    public interface IAudioManager
    {
        IAudioPlayer CreatePlayer(Stream audioStream, AudioPlayerOptions? options = default);
    }

    public interface IAudioPlayer
    {
        /// <summary>Length of the sound in seconds.</summary>
        double Duration { get; }
        bool IsPlaying { get; }
        void Play();
        void Stop();
    }

    public class AudioManager : IAudioManager
    {
        public static IAudioManager Current { get; } = new AudioManager();

        /// <summary>
        /// The options argument is ignored here, and the whole stream is copied into memory only to
        /// work out its WAV length, since no sound is played.
        /// </summary>
        public IAudioPlayer CreatePlayer(Stream audioStream, AudioPlayerOptions? options = default)
        {
            var data = new MemoryStream();
            audioStream.CopyTo(data);
            return new SilentAudioPlayer(WavDuration(data.ToArray()));
        }

        /// <summary>Seconds of sound in a RIFF/WAVE file: data chunk size / byte rate of the fmt chunk; 0 if not a WAV.</summary>
        static double WavDuration(byte[] wav)
        {
            if (wav.Length < 12 || Tag(wav, 0) != "RIFF" || Tag(wav, 8) != "WAVE")
                return 0;
            uint byteRate = 0;
            for (int pos = 12; pos + 8 <= wav.Length;)
            {
                string id = Tag(wav, pos);
                uint size = BitConverter.ToUInt32(wav, pos + 4);
                if (id == "fmt " && size >= 12 && pos + 20 <= wav.Length)
                    byteRate = BitConverter.ToUInt32(wav, pos + 16);
                else if (id == "data")
                    return byteRate == 0 ? 0 : Math.Min(size, (uint)(wav.Length - pos - 8)) / (double)byteRate;
                // Chunks are padded to an even size.
                pos += 8 + (int)size + (int)(size & 1);
            }
            return 0;
        }

        static string Tag(byte[] data, int offset) => System.Text.Encoding.ASCII.GetString(data, offset, 4);
    }

    sealed class SilentAudioPlayer(double duration) : IAudioPlayer
    {
        readonly object _sync = new();
        CancellationTokenSource? _playing;

        public double Duration { get; } = duration;

        public bool IsPlaying { get { lock (_sync) return _playing != null; } }

        /// <summary>Starts from the beginning; IsPlaying stays true for Duration seconds.</summary>
        public void Play()
        {
            var playing = new CancellationTokenSource();
            lock (_sync)
            {
                _playing?.Cancel();
                _playing = playing;
            }
            Task.Delay(TimeSpan.FromSeconds(Duration), playing.Token).ContinueWith(_ =>
            {
                lock (_sync)
                {
                    if (_playing == playing)
                        _playing = null;
                }
            }, TaskScheduler.Default);
        }

        public void Stop()
        {
            lock (_sync)
            {
                _playing?.Cancel();
                _playing = null;
            }
        }
    }

    public static class AudioHostBuilderExtensions
    {
        /// <summary>
        /// The callback gets a fresh options object that is then dropped, and no IAudioManager is
        /// registered with the builder's services, unlike the package's AddAudio, which registers
        /// one.
        /// </summary>
        public static MauiAppBuilder AddAudio(this MauiAppBuilder builder, Action<AudioPlayerOptions>? configurePlaybackOptions = null)
        {
            configurePlaybackOptions?.Invoke(new AudioPlayerOptions());
            return builder;
        }
    }
}
