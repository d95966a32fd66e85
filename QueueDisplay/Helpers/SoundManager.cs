/*
 * Plays a sound file once or in a loop through one reused SoundPlayer, which is created on the
 * first call that names an existing file.
 */
using System.IO;
using System.Media;

namespace QueueDisplay.Helpers
{
    class SoundManager
    {
        SoundPlayer player;
        public void StartSoundPlayer(string filename, bool loop)
        {
            if (player == null && File.Exists(filename))
                player = new SoundPlayer();
            // Until some call has named an existing file, calls do nothing; after that the file is
            // no longer checked here.
            if (player == null)
                return;
            player.SoundLocation = filename;
            if (loop)
            {
                player.PlayLooping();
            }
            else
            {
                player.Play();
            }
        }


        public void StopSoundPlayer()
        {
            if (player != null)
                player.Stop();
        }
    }
}
