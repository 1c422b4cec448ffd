using System;
using UnityEngine;
using Xunit;

public class LobbyTests : HostTest
{
    private const string Selector = "Canvas/Lobby/TilePanel/TileContent/TileSelector";

    [Fact]
    public void SongListStartsTheChosenSongButNotALockedOne()
    {
        Assert.Contains("Title text=\"Etude\"", Run("frames 1", "show Canvas/Lobby/MusicPanel/List"));
        MonoSingleton<SongData>.Inst.listMusic[0].IsLocked = true;
        Run(PlaySong, "frames 1");
        Assert.Null(Game);

        MonoSingleton<SongData>.Inst.listMusic[0].IsLocked = false;
        Run(PlaySong, "frames 1");
        Assert.NotNull(Game);
        Assert.Equal("Etude", MonoSingleton<SongParser>.Inst.curMusic.musicTitle);
        Assert.Equal(120, MonoSingleton<SongParser>.Inst.bpm);
    }

    [Fact]
    public void PanelsSnapUpAndDownAndEscapeAsksBeforeQuitting()
    {
        Transform music = Find("Canvas/Lobby/MusicPanel").transform, tile = Find("Canvas/Lobby/TilePanel").transform;
        Run("frames 1", "drag Canvas/Lobby/MusicPanel 10", "frames 40");
        Assert.Equal(-360, music.localPosition.y);
        Run("drag Canvas/Lobby/MusicPanel 100", "frames 40");
        Assert.Equal(new[] { -100f, 610f }, new[] { music.localPosition.y, tile.localPosition.y });
        Assert.False(Find(Selector).activeInHierarchy);
        Run("click Canvas/Lobby SavePositionScrollRects", "drag Canvas/Lobby/MusicPanel -100", "frames 40");
        Assert.Equal(new[] { -370f, 320f }, new[] { music.localPosition.y, tile.localPosition.y });
        Assert.True(Find(Selector).activeInHierarchy);
        Run("click Canvas/Lobby SetPositionScrollRects");
        Assert.Equal(-100, music.localPosition.y);

        Assert.Contains("InitialLaunchFunnel step=2", Run("touch"));
        Assert.DoesNotContain("InitialLaunchFunnel", Run("touch"));
        Run("key Escape");
        Assert.True(Find("PopupManager/PopupQuitGame").activeSelf);
        Assert.False(host.Quit);
        Run("click PopupManager/PopupQuitGame OnPressButtonOk");
        Assert.True(host.Quit);
    }

    [Fact]
    public void CarouselSavesAndLogsTheChosenStyleAndGrowsAfterTheFirstDay()
    {
        Run("frames 1");
        Assert.Equal(3, Find(Selector).GetComponentsInChildren<UnityEngine.UI.Image>().Length);
        Assert.False(Find(Selector + "/LeftArrow").activeSelf);
        string log = Run("click " + Selector + " SelectTileWithArrow true", "frames 30");
        Assert.Contains("AppEvent TileChanged from=0 to=1", log);
        Assert.Contains("play Click", log);
        Assert.Equal("Wood", Find("Canvas/Lobby/TilePanel/SelectedTile/SelectedTileName").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Contains("TileChanged from=1 to=2", Run("drag " + Selector + " -195", "frames 30"));
        Run("click " + Selector + " SelectTileWithArrow true", "frames 30");
        Assert.Equal(2, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
        Assert.False(Find(Selector + "/RightArrow").activeSelf);

        PlayerPrefs.SetString("AccountCreatedDate", DateTime.Now.AddDays(-2).ToString("o"));
        Restart();
        Run("frames 1");
        Assert.Equal(5, Find(Selector).GetComponentsInChildren<UnityEngine.UI.Image>().Length);
        Assert.Equal(2, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
        Assert.Equal(-390, Find(Selector + "/Panel").transform.localPosition.x);
    }

    [Fact]
    public void TopMenuOpensPopupsAndItsSoundSwitchIsSavedAndMutesEffects()
    {
        Run("frames 1", "net off", "click Canvas/TopMenu OnPressButtonJewelShop");
        Assert.True(Find("PopupManager/PopupNetworkOffline").activeSelf);
        Assert.False(Find("PopupManager/PopupJewelShop").activeSelf);
        Run("net on", "click Canvas/TopMenu OnPressButtonJewelShop", "click Canvas/TopMenu OnPressButtonCredits");
        Assert.True(Find("PopupManager/PopupJewelShop").activeSelf);
        Assert.True(Find("PopupManager/PopupCredit").activeSelf);
        Run("click Canvas/TopMenu ShowDecreaseJewelEffect", "frames 30");
        Assert.True(Find("Canvas/TopMenu/EffDecreaseJewel").activeSelf);
        Run("frames 31");
        Assert.False(Find("Canvas/TopMenu/EffDecreaseJewel").activeSelf);

        Run("click Canvas/TopMenu OnPressButtonSoundOnOff false");
        Assert.DoesNotContain("play Click", Run("click Canvas/TopMenu OnPressButtonCredits"));
        Restart();
        Run("frames 1");
        Assert.False(Find("Canvas/TopMenu/ToggleSound").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.DoesNotContain("play Click", Run("click Canvas/TopMenu OnPressButtonCredits"));
        Assert.Contains("play Click", Run("click Canvas/TopMenu OnPressButtonSoundOnOff true", "click Canvas/TopMenu OnPressButtonCredits"));
    }
}
