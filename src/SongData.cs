/*
 * Builds the song catalogue on Awake from parallel inspector lists, then overlays saved high
 * scores, tiers, lock flags and play counts from PlayerPrefsX arrays. Each setter changes one song
 * and rewrites the whole matching array in song order, so saved entries line up with Music.index.
 */
using System.Collections.Generic;
using UnityEngine;

public class SongData : MonoSingleton<SongData>
{
	public List<TextAsset> listMusicFile;
	public List<string> listMusicTitle;
	public List<string> listMusicComposer;
	public List<int> listMusicPrice;
	public List<bool> listMusicLock;
	public List<int> listMusicPlayCount;

	public List<Music> listMusic = new List<Music>();
	private readonly string KEY_LIST_HIGHEST_SCORE = "ListHighestScore";
	private readonly string KEY_LIST_TIER = "ListTier";
	private readonly string KEY_LIST_LOCK = "ListLock";
	private readonly string KEY_LIST_PLAY_COUNT = "ListPlayCount";

	public override void Awake()
	{
		// Entry i of every inspector list describes song i, so each list needs at least as many
		// entries as listMusicFile.
		for (int i = 0; i < listMusicFile.Count; i++)
		{
			Music music = new Music();

			music.index = i;
			music.musicFile = listMusicFile[i];
			music.musicTitle = listMusicTitle[i];
			music.musicComposer = listMusicComposer[i];
			music.price = listMusicPrice[i];
			music.IsLocked = listMusicLock[i];
			music.playCount = listMusicPlayCount[i];

			listMusic.Add(music);
		}

		// Saved values are applied by position; a shorter array leaves later songs at their
		// inspector values, and an array must not hold more entries than there are songs.
		int[] listHighestScore = PlayerPrefsX.GetIntArray(KEY_LIST_HIGHEST_SCORE);
		for (int i = 0; i < listHighestScore.Length; i++)
		{
			listMusic[i].HighestScore = listHighestScore[i];
		}

		int[] listTier = PlayerPrefsX.GetIntArray(KEY_LIST_TIER);
		for (int i = 0; i < listTier.Length; i++)
		{
			listMusic[i].Tier = listTier[i];
		}

		bool[] listLock = PlayerPrefsX.GetBoolArray(KEY_LIST_LOCK);
		for (int i = 0; i < listLock.Length; i++)
		{
			listMusic[i].IsLocked = listLock[i];
		}

		int[] listPlayCount = PlayerPrefsX.GetIntArray(KEY_LIST_PLAY_COUNT);
		for (int i = 0; i < listPlayCount.Length; i++)
		{
			listMusic[i].playCount = listPlayCount[i];
		}
	}

	public void SetHighestScore(int index, int value)
	{
		// Saves all scores, not just this one, so after any call the saved array length equals the
		// song count.
		listMusic[index].HighestScore = value;

		List<int> data = new List<int>();
		foreach (var music in listMusic)
		{
			data.Add(music.HighestScore);
		}
		int[] listHighestScore = data.ToArray();

		PlayerPrefsX.SetIntArray(KEY_LIST_HIGHEST_SCORE, listHighestScore);
	}

	public void SetTier(int index, int value)
	{
		listMusic[index].Tier = value;

		List<int> data = new List<int>();
		foreach (var music in listMusic)
		{
			data.Add(music.Tier);
		}
		int[] listTier = data.ToArray();

		PlayerPrefsX.SetIntArray(KEY_LIST_TIER, listTier);
	}

	public void SetLock(int index, bool value)
	{
		listMusic[index].IsLocked = value;

		List<bool> data = new List<bool>();
		foreach (var music in listMusic)
		{
			data.Add(music.IsLocked);
		}
		bool[] listLock = data.ToArray();

		PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, listLock);
	}

	public void SetPlayCount(int index, int value)
	{
		// GameManager.Start passes the already incremented Music.playCount here.
		listMusic[index].playCount = value;

		List<int> data = new List<int>();
		foreach (Music music in listMusic)
		{
			data.Add(music.playCount);
		}
		int[] listPlayCount = data.ToArray();

		PlayerPrefsX.SetIntArray(KEY_LIST_PLAY_COUNT, listPlayCount);
	}
}
