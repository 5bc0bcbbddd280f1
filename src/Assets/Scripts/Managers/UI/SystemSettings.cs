/*
 * Keeps one lazily made SettingData, with full volumes, language "en" and both int flags at 1 by
 * default. updateVolume copies the stored volumes, or the given values, to MasterAudio's master
 * and playlist levels.
 */
using DarkTonic.MasterAudio;

namespace SystemSettings
{
	public class SettingData
	{
		private static SettingData _instance;

		public float sfxVolume = 1f;
		public float musicVolume = 1f;
		public string language = "en";
		public int nametag = 1;
		public int cloudSave = 1;

		public static SettingData instance
		{
			get
			{
				if (_instance == null)
					_instance = new SettingData();
				return _instance;
			}
		}
	}

	public static class SoundSettings
	{
		public static void updateVolume()
		{
			updateVolume(SettingData.instance.sfxVolume, SettingData.instance.musicVolume);
		}

		public static void updateVolume(float sfx, float music)
		{
			MasterAudio.MasterVolumeLevel = sfx;
			MasterAudio.PlaylistMasterVolume = music;
		}
	}
}
