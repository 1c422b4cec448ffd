using System;
using System.Collections.Generic;

public enum PopupType
{
    PopupTutorial,
    PopupContinueGame,
    PopupGameResult,
    PopupQuitGame,
    PopupNetworkOffline,
    PopupJewelShop,
    PopupCredit,
}

/// <summary>
/// Holds one popup per type, in PopupType order, and is kept across scenes so a popup opened at
/// the end of a game stays over the lobby.
/// </summary>
public class PopupManager : MonoSingleton<PopupManager>
{
    public List<UIPopup> listPopup;

    public override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(gameObject);
    }

    public UIPopup Open(PopupType type, Action ok = null, Action cancel = null)
    {
        UIPopup popup = listPopup[(int)type];
        popup.SetData(ok, cancel);
        popup.gameObject.SetActive(true);
        return popup;
    }
}
