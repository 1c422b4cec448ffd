/*
 * Popups hide themselves, then run the callback given for the pressed button. PopupManager.Open
 * stores the ok and cancel actions through SetData before showing the popup. Subclasses extend
 * this: the tutorial's Close records that it was shown, and the result popup also updates the
 * song's saved record.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPopup : MonoBehaviour
{
    private Action actionOk;
    private Action actionCancel;

    public void SetData(Action ok, Action cancel)
    {
        actionOk = ok;
        actionCancel = cancel;
    }

    public void OnPressButtonOk()
    {
        // Because the popup closes first, a callback that opens this same popup again leaves it
        // shown.
        Close();
        if (actionOk != null)
            actionOk();
    }

    public void OnPressButtonCancel()
    {
        Close();
        if (actionCancel != null)
            actionCancel();
    }

    protected virtual void Close()
    {
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Shown before the first game only: closing it saves that it was shown.
/// </summary>
public class UIPopupTutorial : UIPopup
{
    protected override void Close()
    {
        base.Close();
        PlayerPrefsX.SetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN, true);
    }
}

public class UIPopupGameResult : UIPopup
{
    public Text textTier;
    public Text textScore;
    public Text textJewel;
    public Text textBPM;
    public Text textRetryCount;

    /// <summary>
    /// Shows the game's result and saves the song's record where it was beaten.
    /// </summary>
    public void SetData(int tier, int score, int jewel, int bpm, int retryCount)
    {
        textTier.text = tier.ToString();
        textScore.text = score.ToString();
        textJewel.text = jewel.ToString();
        textBPM.text = bpm.ToString();
        textRetryCount.text = retryCount.ToString();

        Music music = MonoSingleton<SongParser>.Inst.curMusic;
        // Score and tier are compared separately, so a better tier with a lower score still saves
        // the tier.
        if (score > music.HighestScore)
            MonoSingleton<SongData>.Inst.SetHighestScore(music.index, score);
        if (tier > music.Tier)
            MonoSingleton<SongData>.Inst.SetTier(music.index, tier);
    }
}
