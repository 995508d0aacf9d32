using UnityEngine;

/// <summary>
/// Sound effects and music switches. There is no audio device here, so a sound that would play is
/// written to the log, and only while sound is on.
/// </summary>
public static class AudioClass
{
	private static bool _musicOn = true;
	private static bool _soundOn = true;

	public static bool MusicOn
	{
		get { return _musicOn; }
		set
		{
			if (_musicOn != value)
			{
				_musicOn = value;
				Debug.Log("AudioClass: music " + (value ? "on" : "off"));
			}
		}
	}

	public static bool SoundOn
	{
		get { return _soundOn; }
		set
		{
			if (_soundOn != value)
			{
				_soundOn = value;
				Debug.Log("AudioClass: sound " + (value ? "on" : "off"));
			}
		}
	}

	public static void Play(string inSoundName)
	{
		if (_soundOn)
		{
			Debug.Log("AudioClass: play " + inSoundName);
		}
	}
}
