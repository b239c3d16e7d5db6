using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Plays one music track at a time; each track is a MasterAudio sound group of the same name.
/// Asking for the track that already plays keeps it going.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public static MusicManager I;

	[SoundGroup]
	public string MapMenuMusic = "Map";
	public float FadeOutTime = 1f;

	string current = string.Empty;

	void Awake()
	{
		I = this;
	}

	public void PlayMapMenuMusic()
	{
		PlayMusicByName(MapMenuMusic);
	}

	public void PlayMusicByName(string musicName)
	{
		if (musicName == current)
			return;

		if (current != string.Empty)
			MasterAudio.FadeOutAllOfSound(current, FadeOutTime);

		current = musicName ?? string.Empty;
		if (current != string.Empty)
			MasterAudio.PlaySound(current);
	}
}
