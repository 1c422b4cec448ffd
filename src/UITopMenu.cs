/*
 * Handles top menu buttons: opening the jewel shop, or an offline popup when there is no network.
 * It also toggles sound effects in PlayerDataManager and SoundManager and opens the credits popup.
 * ShowDecreaseJewelEffect shows a one-second jewel effect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UITopMenu : MonoSingleton<UITopMenu>
{
    [Header("Button Resources")]
    public Toggle toggleSound;
    public GameObject effDecreaseJewel;

    #region Mono

    private void OnEnable()
    {
        // The toggle re-syncs from the saved setting each time the menu is enabled.
        toggleSound.isOn = MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect;
        effDecreaseJewel.SetActive(false);
    }

    #endregion

    #region Buttons

    public void OnPressButtonJewelShop()
    {
        SoundSFX.Play(SFXIndex.Click, false);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline, null, null);
        }
        else
        {
            // The jewel category is cleared so the shop opens without a stated reason.
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.NULL;
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupJewelShop, null, null);
        }
    }

    public void OnPressButtonSoundOnOff(bool changed)
    {
        SoundSFX.Play(SFXIndex.Click);

        // The toggle's new state means sound is on, so the SoundManager flag is set to its
        // inverse.
        MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect = changed;
        SoundManager.Instance.offTheSFX = !changed;
        MonoSingleton<PlayerDataManager>.Inst.SetOptionSoundOnOff();        
    }

    public void OnPressButtonCredits()
    {
        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupCredit, null, null);
    }

    public void ShowDecreaseJewelEffect()
    {
        StartCoroutine(PlayDecreaseJewelEffect());
    }

    /// <summary>
    /// Each call starts its own coroutine. An earlier one can therefore hide the effect before a
    /// later call's second has passed.
    /// </summary>
    private IEnumerator PlayDecreaseJewelEffect()
    {
        effDecreaseJewel.SetActive(true);
        yield return new WaitForSeconds(1f);
        effDecreaseJewel.SetActive(false);
    }

    #endregion
}
