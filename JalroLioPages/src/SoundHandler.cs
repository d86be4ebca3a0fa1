/*
 * Plays one of a fixed set of audio players by index, optionally vibrating, and can replay that
 * clip a limited number of times. Play stops any earlier sound and timer. When looping, it starts
 * a CrossTimer whose period is the clip's Duration plus one second and whose Tag carries the
 * vibration flag. Each tick of RepeatPlay restarts the same player and counts replays, and Stop
 * cancels the timer and resets the count.
 */
using Plugin.Maui.Audio;

namespace JalroLioPages;

public class SoundHandler
{
    IAudioPlayer[] _arrayAudioPlayer;
    IAudioPlayer? _lastPlay;
    MauiLibrary.Timer.CrossTimer? _timerPrinera;
    int _idxRepeatPlay, _maxRepeatPlay;

    public static async Task<IAudioPlayer> CreatePlayer(string filename)
    {
        var stream = await Microsoft.Maui.Storage.FileSystem.OpenAppPackageFileAsync(filename);
        return CreatePlayer(stream);
    }

    public static IAudioPlayer CreatePlayer(Stream audioStream)
    {
        return AudioManager.Current.CreatePlayer(audioStream, new AudioPlayerOptions());
    }

    public SoundHandler(IAudioPlayer[] arrayAudioPlayer, int maxRepeatPlay)
    {
        _arrayAudioPlayer = arrayAudioPlayer;
        // The count is held one lower because Play makes the first playback itself, so 3 gives 2
        // timer replays and 3 plays in all.
        _maxRepeatPlay = maxRepeatPlay - 1;
    }

    public void Play(int index, bool loop, bool vibration, bool isStop)
    {
        // An out-of-range index plays nothing, and it stops the current sound only when isStop is
        // set.
        if (index > -1 && index < _arrayAudioPlayer.Length)
        {
            Stop();

            _lastPlay = _arrayAudioPlayer[index];

            if (loop && _maxRepeatPlay > 0)
            {
                const double time = 1;
                _timerPrinera = MauiLibrary.Timer.CrossTimer.CreateTimerAndStart(TimeSpan.FromSeconds(_lastPlay.Duration + time), RepeatPlay);
                _timerPrinera.Tag = vibration;
            }

            if (vibration)
            {
                CallVibration();
            }

            _lastPlay.Play();
        }
        else
        {
            if (isStop)
            {
                Stop();
            }
        }
    }

    public void Stop()
    {
        if (_timerPrinera != null)
        {
            _timerPrinera.Stop();
            _timerPrinera = null;
        }

        _idxRepeatPlay = 0;

        if (_lastPlay != null)
        {
            if (_lastPlay.IsPlaying)
            {
                _lastPlay.Stop();
                _lastPlay = null;
            }
        }
    }

    bool RepeatPlay(MauiLibrary.Timer.CrossTimer sender)
    {
        if (_lastPlay != null)
        {
            if (_lastPlay.IsPlaying)
            {
                _lastPlay.Stop();
            }

            if(_timerPrinera?.Tag is bool b && b)
            {
                CallVibration();
            }

            _lastPlay.Play();

            _idxRepeatPlay++;
            // With _maxRepeatPlay 2, the first tick raises the count to 1 and returns true, and
            // the second raises it to 2 and returns false.
            if(_idxRepeatPlay < _maxRepeatPlay)
            {
                return true;
            }
            else
            {
                _timerPrinera = null;
            }

            return false;
        }
        else
        {
            _timerPrinera = null;
            return false;
        }
    }

    void CallVibration()
    {
        try
        {
            // Any exception from the vibration call is swallowed, so playback still goes ahead.
            Vibration.Vibrate(TimeSpan.FromSeconds(1));
        }
        catch { }
    }
}
