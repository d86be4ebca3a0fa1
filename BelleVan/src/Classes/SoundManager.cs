/*
 * Loads four sound players asynchronously at start-up and plays them through one shared
 * SoundHandler. Init starts LoadSounds and creates the handler on the caller's synchronization
 * context once loading ends, so Init must run on a thread that has such a context. Until then the
 * handler is null and Play does nothing. arraySound lists the selectable choices, a "no sound"
 * entry with -1 followed by entries 0 to 3, which equal the player positions filled in LoadSounds.
 */
using BelleVan.Resources.Strings;

using System;
using System.IO;
using System.Threading.Tasks;
using JalroLio;
using JalroLioPages;
using Plugin.Maui.Audio;

namespace BelleVan.Classes
{
    internal class SoundManager
    {
        

        static SoundHandler soundHandler;
        internal static void Init()
        {
            LoadSounds().ContinueWith(x =>
            {
                // x.Result is read directly, so if LoadSounds failed the exception surfaces here
                // and the handler stays null.
                soundHandler = new SoundHandler(x.Result.Item1, 3);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        internal static void Play(int index, bool loop, bool vibration, bool isStop)
        {
            soundHandler?.Play(index, loop, vibration, isStop);
        }

        
        internal static NameCheck[] arraySound = new NameCheck[]
{
            new NameCheck(AGResources.StringNo, true, -1),
            new NameCheck(AGResources.StringSound1, false, 0),
            new NameCheck(AGResources.StringSound2, false, 1),
            new NameCheck(AGResources.StringSound3, false, 2),
            new NameCheck(AGResources.StringSound4, false, 3)
};
        /// <summary>
        /// Each stream is awaited and turned into a player in fixed order, so index 0 holds the
        /// first sound and index 3 the fourth.
        /// </summary>
        private static async Task<Tuple<IAudioPlayer[]>> LoadSounds()
        {
            IAudioPlayer[] players = new IAudioPlayer[4];
            var contentManager = new ContentManager();
            {
                Stream stream = await contentManager.GetSound1();
                players[0] = SoundHandler.CreatePlayer(stream);
            }
            {
                Stream stream = await contentManager.GetSound2();
                players[1] = SoundHandler.CreatePlayer(stream);
            }
            {
                Stream stream = await contentManager.GetSound3();
                players[2] = SoundHandler.CreatePlayer(stream);
            }
            {
                Stream stream = await contentManager.GetSound4();
                players[3] = SoundHandler.CreatePlayer(stream);
            }
            return Tuple.Create(players);
        }
       
    }
}
