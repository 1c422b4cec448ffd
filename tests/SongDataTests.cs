using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SongDataTests : HostTest
{
    [Fact]
    public void SavesTheRecordsAndLoadsThemBackOverTheDefaults()
    {
        SongData data = MonoSingleton<SongData>.Inst;
        data.SetHighestScore(0, 42);
        data.SetTier(0, 2);
        data.SetLock(0, true);
        data.SetPlayCount(0, 5);

        Restart();
        Music music = MonoSingleton<SongData>.Inst.listMusic[0];
        Assert.Equal(new object[] { 42, 2, true, 5 }, new object[] { music.HighestScore, music.Tier, music.IsLocked, music.playCount });
        Assert.Contains("42", Run("frames 1", "show Canvas/Lobby/MusicPanel/List/Etude/HighestScore"));
    }
}
