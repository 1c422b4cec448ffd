using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class GameTests : HostTest
{
    private static List<TileRow> Rows { get { return Game.tileRowContainer.Cast<Transform>().Select(t => t.GetComponent<TileRow>()).ToList(); } }
    private static TileRow Row(int row) { return Rows.FirstOrDefault(r => r.currentRow == row); }
    private static int TargetColumn(int row) { return Row(row).tiles.FindIndex(t => t.isTargetTile); }
    private static int OtherColumn(int row) { return Row(row).tiles.FindIndex(t => !t.isTargetTile); }

    [Fact]
    public void GameStartsWithRowsAStartButtonAndTheTutorialOnlyTheFirstTime()
    {
        Run("frames 1", PlaySong, "frames 2");
        Assert.Equal(Enumerable.Range(-1, 7), Rows.Select(r => r.currentRow).OrderBy(r => r));
        Assert.True(Row(-1).buttonStart.activeSelf);
        Assert.False(Game.isPlaying);
        Assert.True(Find("PopupManager/PopupTutorial").activeSelf);
        Run("click PopupManager/PopupTutorial OnPressButtonOk");

        Restart();
        Run("frames 1", PlaySong, "frames 2");
        Assert.False(Find("PopupManager/PopupTutorial").activeSelf);
        Assert.Equal(2, MonoSingleton<SongData>.Inst.listMusic[0].playCount);
        Assert.Equal(2, MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount);
    }

    [Fact]
    public void StartScrollsTheBoardAndBringsRowsAtTheSongsTempo()
    {
        StartGame();
        Assert.True(Game.isPlaying);
        Assert.False(Row(-1).buttonStart.activeSelf);
        float y = Game.tileRowContainer.localPosition.y;
        Run("frames 27");
        // 120 BPM: a row of 285 every 0.25 s; the first new row comes at once, then one a row.
        Assert.Equal(y - 285 * 27 / 15f, Game.tileRowContainer.localPosition.y, 1);
        Assert.Equal(7, Rows.Max(r => r.currentRow));
    }

    [Fact]
    public void RightTapScoresAndSoundsAWrongOneEndsTheGame()
    {
        StartGame();
        string log = Run("tap " + TargetColumn(0), "frames 1");
        Assert.Equal(1, Game.curScore);
        Assert.Contains("play E4", log);
        Assert.Equal(1, Game.clearRow);

        log = Run("tap " + OtherColumn(1), "frames 1");
        Assert.False(Game.isPlaying);
        Assert.Contains("play C1", log);
        Assert.Equal(Color.red, Row(1).tiles[OtherColumn(1)].tileImage.color);
    }

    [Fact]
    public void LongTileScoresWhatWasHeld()
    {
        StartGame();
        Run("play 6");
        int score = Game.curScore;
        Run("tap " + TargetColumn(6), "frames 2");
        Assert.Equal(score + 1, Game.curScore);
        Assert.Equal(8, Game.clearRow);

        Restart();
        StartGame();
        Run("play 6");
        score = Game.curScore;
        Run("play 1", "frames 30");
        Assert.Equal(score + 3, Game.curScore);
        Assert.Contains("text=\"+3\"", Run("show Canvas/Board/Rows"));
    }

    [Fact]
    public void ALongTileBackFromThePoolHasAWhiteGradation()
    {
        StartGame();
        Run("play 7", "frames 30");
        Tile tile = Row(6).tiles.Single(t => t.objTextEffect.activeSelf);
        SpawnString.Despawn(Row(6).gameObject);
        tile.SetNoteData(new List<Note>(), true, 2, 0);
        Assert.All(tile.objGradation.GetComponentsInChildren<UnityEngine.UI.Image>(true), img => Assert.Equal(Color.white, img.color));
    }

    [Fact]
    public void TiersGiveJewelsStarsAndCrownsATempoAndABackground()
    {
        StartGame();
        Run("play 1", "frames 30");
        Assert.Equal(0, Game.tier);
        Assert.Equal(3, Game.savedJewel);
        Assert.Equal(130, Game.curBPM);
        Assert.True(Find("Canvas/UITier/Star0").activeSelf);
        Run("frames 40");
        Assert.Equal("BG0", Game.ImgBG.sprite.name);

        // Tiers 1 and 2 in the first pass, then the rush tempo; in later passes sub-tiers 4, 6
        // and 7 raise the tempo but give no tier.
        var seen = new List<(int, float)>();
        string log = "";
        for (int i = 0; i < 80 && Game.tier < 5; i++)
        {
            log += Run("play 1");
            if (seen.Count == 0 || seen[^1] != (Game.tier, Game.curBPM))
                seen.Add((Game.tier, Game.curBPM));
        }
        Assert.Equal(new[] { (0, 130f), (1, 140f), (2, 150f), (3, 195f), (3, 210f), (4, 225f), (4, 240f), (4, 255f), (5, 270f) }, seen);
        Run("frames 60");
        int bonusJewels = log.Split("play GetBonusJewel").Length - 1;
        Assert.Equal(3 + 4 + 5 + 7 + 8 + 10 + bonusJewels, Game.savedJewel);
        Assert.True(Find("Canvas/UITier/Crown2").activeSelf);
    }

    [Fact]
    public void BonusTimeGivesTenBonusRowsThenTheBoardComesBackAtTheRushTempo()
    {
        StartGame();
        Run("play 26");
        int jewels = Game.savedJewel;
        var bonusRows = new HashSet<int>();
        for (int i = 0; i < 600 && !Game.isBonusPlaying; i++)
            Run("frames 1");
        Assert.Contains("text=\"Bonus Time\"", Run("show Canvas/Desc"));
        float position = Game.tileRowContainer.localPosition.y;
        while (Game.isBonusPlaying)
        {
            foreach (Tile tile in Rows.Where(r => r.currentRow > 26).SelectMany(r => r.tiles).Where(t => t.isTargetTile))
                tile.OnPointerDown(new PointerEventData());
            Run("frames 1");
            bonusRows.UnionWith(Rows.Where(r => r.currentRow > 26).Select(r => r.currentRow));
        }
        Assert.Equal(Enumerable.Range(27, 10), bonusRows.OrderBy(r => r));
        Assert.True(Game.savedJewel > jewels);
        Assert.Equal(180, Game.curBPM);
        Assert.Contains("text=\"Endless tiles...\"", Run("show Canvas/Desc"));
        // The rows of the pass are restored where they stood: the song starts over at row 26.
        Assert.InRange(position - Game.tileRowContainer.localPosition.y, 0, 60);
        Assert.Equal(26, Rows.Single().currentRow);
        Assert.Same(MonoSingleton<SongParser>.Inst.GetChords(0), MonoSingleton<SongParser>.Inst.GetChords(26));
    }

    [Fact]
    public void LosingOffersToContinueAfterATierElseShowsTheResultOverTheLobby()
    {
        StartGame();
        Run("play 1", "tap " + OtherColumn(1), "frames 121");
        Assert.True(Find("PopupManager/PopupContinueGame").activeSelf);
        Run("click PopupManager/PopupContinueGame OnPressButtonOk");
        Assert.True(Row(1).buttonStart.activeSelf);
        Run("start", "frames 1");
        Assert.True(Game.isPlaying);
        Assert.Equal(2, Game.clearRow);
        Assert.Equal(1, Game.retryCount);

        for (int retry = 1; retry < 3; retry++)
            Run("tap " + OtherColumn(Game.clearRow), "frames 121", "click PopupManager/PopupContinueGame OnPressButtonOk", "start", "frames 1");
        int score = Game.curScore, tier = Game.tier;
        Run("tap " + OtherColumn(Game.clearRow), "frames 121");
        Assert.Null(Game);
        Assert.True(Find("PopupManager/PopupGameResult").activeSelf);
        Assert.Equal(score.ToString(), Find("PopupManager/PopupGameResult/Score").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(score, MonoSingleton<SongData>.Inst.listMusic[0].HighestScore);
        Assert.Equal(tier, MonoSingleton<SongData>.Inst.listMusic[0].Tier);
        Assert.NotNull(Find("Canvas/Lobby"));
    }

    [Fact]
    public void AMissedRowEndsTheGameWithoutATierInTheResult()
    {
        StartGame();
        string log = "";
        for (int i = 0; i < 600 && Game.isPlaying; i++)
            log += Run("frames 1");
        Assert.Contains("play C1", log);
        Assert.Equal(0, Game.clearRow);
        Run("frames 120");
        Assert.True(Find("PopupManager/PopupGameResult").activeSelf);
        Assert.False(Find("PopupManager/PopupContinueGame").activeSelf);

        // At a high tempo the missed row is still past the line in the frame after it ends the
        // game; a stopped game is not failed again.
        Restart();
        Run("frames 1", PlaySong, "frames 2", "start", "play 316");
        log = Run("frames 30");
        Assert.Single(log.Split('\n'), line => line == "play C1");
    }

    [Fact]
    public void PauseStopsTheBoardAndShowsTheStartButtonButNotInBonusTime()
    {
        StartGame();
        Run("play 2", "click GameManager PauseGame");
        Assert.False(Game.isPlaying);
        Assert.True(Row(2).buttonStart.activeSelf);
        Run("start", "play 20");
        for (int i = 0; i < 600 && !Game.isBonusPlaying; i++)
            Run("frames 1");
        Run("click GameManager PauseGame");
        Assert.True(Game.isPlaying);
    }

    [Fact]
    public void TestToolPressesTheNewTargetTileOfTheRowToClear()
    {
        MonoSingleton<SongParser>.Inst.isTestTool = true;
        Run("frames 1", PlaySong);
        Assert.Null(Game);
        Engine.LoadScene("Game");
        Run("frames 2");
        Assert.Equal(1, Game.clearRow);
        Assert.Contains(Row(0).tiles, t => t.tileImage.color.Equals(new Color(0.5f, 0.5f, 0.5f, 0.5f)));
    }

    [Fact]
    public void KeySoundsPlayKnownKeysAndLogUnknownOnes()
    {
        Run("frames 1");
        SoundKeyManager.play("E4");
        SoundKeyManager.play("H9");
        Assert.Equal(new[] { "play E4", "H9 does not exist" }, Run("frames 1").Split('\n'));
    }

    [Fact]
    public void GameShowsTheJewelDecreaseEffectForAWhile()
    {
        StartGame();
        Game.StartCoroutine(Game.PlayEffectDecreaseJewel());
        Assert.Contains("Effect(Clone)", Run("show Canvas"));
        Run("frames 112");
        Assert.DoesNotContain("Effect(Clone)", Run("show Canvas"));
    }
}
