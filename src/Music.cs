/*
 * Holds one song's asset, display text, price, lock, like flag, play count, best score and tier,
 * which SongData builds and persists.
 */
using UnityEngine;

public class Music
{
	public int index;
	public TextAsset musicFile;
	public string musicTitle;
	public string musicComposer;
	private int highestScore;
	public int price;
	private bool isLocked;
	public bool isLiked;		// Temporal Value
	public int playCount;

	/// <summary>
	/// Starts at -1, the same no-tier value GameManager uses.
	/// </summary>
	private int tier = -1;

	public int HighestScore
	{
		get { return highestScore; }
		set { highestScore = value; }
	}

	public int Tier
	{
		get { return tier; }
		set { tier = value; }
	}

	public bool IsLocked
	{
		get { return isLocked; }
		set { isLocked = value; }
	}
}
