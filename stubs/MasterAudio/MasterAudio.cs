// Stand-in for the DarkTonic Master Audio plug-in (no sound device): remembers the last sound and the volume levels.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static string LastSound;
        public static float MasterVolumeLevel = 1f;
        public static float PlaylistMasterVolume = 1f;

        public static void PlaySoundAndForget(string sType)
        {
            LastSound = sType;
        }
    }
}
