/*
 * Keeps the player's tile choice, total play count and sound-effect option, loading them from
 * PlayerPrefs in Awake and writing them back when set. TotalPlayCount saves on every assignment
 * and SetTileIndex saves the index, while IsOnSoundEffect is saved only when SetOptionSoundOnOff
 * is called.
 */
using UnityEngine;

public class PlayerDataManager : MonoSingleton<PlayerDataManager>
{
    public readonly string KEY_IS_TUTORIAL_SHOWN = "IsTutorialShown";
    private readonly string KEY_TILE_INDEX = "TileIndex";
    private readonly string KEY_TOTAL_PLAY_COUNT = "TotalPlayCount";
    private readonly string KEY_IS_ON_SOUND_EFFECT = "IsOnSoundEffect";

    private int totalPlayCount;

    public int TileIndex { get; private set; }
    public bool IsOnSoundEffect { get; set; }

    public int TotalPlayCount
    {
        get { return totalPlayCount; }
        set
        {
            totalPlayCount = value;
            PlayerPrefs.SetInt(KEY_TOTAL_PLAY_COUNT, totalPlayCount);
        }
    }

    public override void Awake()
    {
        base.Awake();

        TileIndex = PlayerPrefs.GetInt(KEY_TILE_INDEX, 0);
        totalPlayCount = PlayerPrefs.GetInt(KEY_TOTAL_PLAY_COUNT, 0);
        // Sound effects are on until the player turns them off.
        IsOnSoundEffect = !PlayerPrefs.HasKey(KEY_IS_ON_SOUND_EFFECT) || PlayerPrefsX.GetBool(KEY_IS_ON_SOUND_EFFECT);
        // Passes the loaded option to SoundManager, whose offTheSFX flag SoundSFX checks before
        // playing.
        SoundManager.Instance.offTheSFX = !IsOnSoundEffect;
    }

    public void SetTileIndex(int index)
    {
        TileIndex = index;
        PlayerPrefs.SetInt(KEY_TILE_INDEX, TileIndex);
    }

    public void SetOptionSoundOnOff()
    {
        PlayerPrefsX.SetBool(KEY_IS_ON_SOUND_EFFECT, IsOnSoundEffect);
    }
}
