using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new world for each test, driven through the host as a player would.</summary>
public abstract class HostTest
{
    protected const string PlaySong = "click Canvas/Lobby/MusicPanel/List/Etude OnPressButtonPlay";
    protected static readonly string Src = Host.FindSrcFolder(AppContext.BaseDirectory);
    protected readonly string dataFolder = Directory.CreateTempSubdirectory().FullName;
    protected Host host;

    protected HostTest()
    {
        UnityEngine.Random.InitState(7);
        host = new Host(Src, dataFolder);
    }

    protected string Run(params string[] commands)
    {
        return string.Join("\n", commands.SelectMany(c => host.Run(c)));
    }

    protected static GameManager Game { get { return UnityEngine.Object.FindObjectOfType<GameManager>(); } }
    protected static GameObject Find(string path) { return Host.Find(path); }

    /// <summary>Picks the shipped song, closes the tutorial and presses start.</summary>
    protected string StartGame()
    {
        return Run("frames 1", PlaySong, "frames 2", "click PopupManager/PopupTutorial OnPressButtonOk", "start");
    }

    /// <summary>The world as a new run of the program finds it, with what was saved.</summary>
    protected void Restart()
    {
        PlayerPrefs.Save();
        host = new Host(Src, dataFolder);
    }
}
