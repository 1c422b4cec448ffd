// The start: loads the Lobby and reads one command a line until the input ends or the game quits.
using System;
using System.IO;
using UnityEngine;

var host = new Host(Host.FindSrcFolder(Directory.GetCurrentDirectory()), Directory.GetCurrentDirectory());
Console.WriteLine("Lobby loaded. Commands: frames N, click PATH METHOD [ARG], drag PATH DY, key NAME, touch, net on|off, start, tap COL, play ROWS, show PATH");
foreach (string line in host.Run("frames 1"))
    Console.WriteLine(line);
string command;
while (!host.Quit && (command = Console.ReadLine()) != null)
{
    if (command.Trim().Length == 0)
        continue;
    Console.WriteLine("> " + command);
    foreach (string line in host.Run(command))
        Console.WriteLine(line);
}
PlayerPrefs.Save();
