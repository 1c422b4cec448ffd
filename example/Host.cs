// The host: does Unity's part (loading scenes, running frames) and the player's (touches, taps,
// button presses) for the game's scripts, driven by typed commands. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each input is made by calling the scripts' handlers by name through Engine.Call, and time moves
/// only when frames are run.
/// </summary>
public class Host
{
    /// <summary>
    /// Seconds per simulated frame: 60 frames make one second, so play's cap of 60 * 600 frames is
    /// ten minutes.
    /// </summary>
    private const float FrameLength = 1f / 60;

    public Host(string srcFolder, string dataFolder)
    {
        // Engine state is cleared first, and the folders must be set before Lobby loads, since
        // that scene reads its song files from Application.dataPath.
        Engine.Reset();
        Application.dataPath = srcFolder;
        Application.persistentDataPath = dataFolder;
        Engine.Build(Scenes.MakePrefabs);
        Engine.Scenes["Lobby"] = Scenes.Lobby;
        Engine.Scenes["Game"] = Scenes.Game;
        Engine.LoadScene("Lobby");
    }

    public bool Quit { get { return Engine.QuitRequested; } }

    /// <summary>The checkout's src/ folder, found upwards from the given folder.</summary>
    public static string FindSrcFolder(string from)
    {
        // Walks from the given folder up through its parents and stops at the first one holding
        // src/Resources: from /a/b/example it tries /a/b/example, then /a/b, then /a.
        for (var dir = new DirectoryInfo(from); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
                return Path.Combine(dir.FullName, "src");
        throw new DirectoryNotFoundException("src/Resources not found above " + from);
    }

    /// <summary>Runs one command; gives what it caused to be logged.</summary>
    public List<string> Run(string line)
    {
        // Repeated spaces give no empty arguments, so "frames  3" splits to frames and 3.
        string[] args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var output = new List<string>();
        try
        {
            // AddRange enumerates the result here, so the lazy Show walk also fails inside this
            // try.
            output.AddRange(Execute(args));
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
        {
            output.Add("cannot: " + e.Message);
        }
        // The lines the engine logged while the command ran come before the command's own output.
        return Engine.TakeLog().Concat(output).ToList();
    }

    private IEnumerable<string> Execute(string[] args)
    {
        switch (args.Length == 0 ? "" : args[0])
        {
            case "frames":
                Frames(int.Parse(args[1]));
                break;
            case "click":
                Click(Find(args[1]), args[2], args.Length > 3 ? args[3] : null);
                break;
            case "drag":
                Drag(Find(args[1]), float.Parse(args[2], CultureInfo.InvariantCulture));
                break;
            case "key":
                // An unknown key name throws ArgumentException from Enum.Parse; one frame then
                // runs so the scripts see the queued key.
                Input.QueueKey(Enum.Parse<KeyCode>(args[1]));
                Frames(1);
                break;
            case "touch":
                Input.QueueTouch();
                Frames(1);
                break;
            case "net":
                Application.internetReachability = args[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "start":
                // Presses the first row, in container order, whose start button is active.
                TileRow row = Rows().FirstOrDefault(r => r.buttonStart.activeSelf) ?? throw new ArgumentException("no start button shows");
                Engine.Call(row, "OnPressButtonGameStart");
                break;
            case "tap":
                Tile tile = RowToClear()?.tiles[int.Parse(args[1])] ?? throw new ArgumentException("no row to clear");
                // Down and up come in the same frame, with no frame run between them.
                Engine.Call(tile, "OnPointerDown", new PointerEventData());
                Engine.Call(tile, "OnPointerUp", new PointerEventData());
                break;
            case "play":
                return Play(int.Parse(args[1]));
            case "show":
                return Show(Find(args[1]).transform, "");
            default:
                throw new ArgumentException("commands: frames N, click PATH METHOD [ARG], drag PATH DY, key NAME, touch, net on|off, start, tap COL, play ROWS, show PATH");
        }
        return Enumerable.Empty<string>();
    }

    private void Frames(int count)
    {
        for (int i = 0; i < count && !Quit; i++)
            Engine.Frame(FrameLength);
    }

    /// <summary>An object by its path of names from a root object, inactive ones included.</summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        // The first name must match a root object, and each later name is looked for among the
        // direct children only; a miss leaves null to the end. For Canvas/Lobby/MusicPanel that is
        // root Canvas, then child Lobby, then its child MusicPanel.
        Transform found = Engine.Roots().FirstOrDefault(r => r.name == names[0])?.transform;
        foreach (string name in names.Skip(1))
            found = found?.Cast<Transform>().FirstOrDefault(t => t.name == name);
        return found == null ? throw new ArgumentException("no object " + path) : found.gameObject;
    }

    /// <summary>Presses a button or toggle wired to a public method of a component of the object.</summary>
    private static void Click(GameObject go, string method, string arg)
    {
        if (!go.activeInHierarchy)
            throw new ArgumentException(go.name + " is not shown");
        // The argument count chooses the overload: without ARG a method with no parameters is
        // looked for, with ARG one with a single parameter.
        object[] args = arg == null ? new object[0] : new object[] { null };
        // Includes inactive components, then keeps only those on the object itself, not on its
        // children.
        foreach (Component component in go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go))
        {
            MethodInfo info = component.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            if (info == null)
                continue;
            if (arg != null)
                args[0] = Convert.ChangeType(arg, info.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture);
            Engine.Call(component, method, args);
            return;
        }
        throw new ArgumentException("no method " + method + " on " + go.name);
    }

    private static void Drag(GameObject go, float distance)
    {
        EventTrigger trigger = go.GetComponent<EventTrigger>() ?? throw new ArgumentException("no drag on " + go.name);
        Engine.Call(trigger, "OnBeginDrag", new PointerEventData());
        // The same distance goes on both axes of both position and delta, and one drag step
        // carries the whole move; the lobby's carousel reads delta.x.
        var moved = new PointerEventData { position = new Vector2(distance, distance), delta = new Vector2(distance, distance) };
        Engine.Call(trigger, "OnDrag", moved);
        Engine.Call(trigger, "OnEndDrag", moved);
    }

    /// <summary>
    /// Looked up on every access, so it is null outside the Game scene.
    /// </summary>
    private static GameManager Game { get { return UnityEngine.Object.FindObjectOfType<GameManager>(); } }

    private static IEnumerable<TileRow> Rows()
    {
        return Game == null ? Enumerable.Empty<TileRow>() : Game.tileRowContainer.Cast<Transform>().Select(t => t.GetComponent<TileRow>());
    }

    private static TileRow RowToClear()
    {
        // The row whose currentRow equals the game's clearRow, or null if none does.
        return Rows().FirstOrDefault(r => r.currentRow == Game.clearRow);
    }

    /// <summary>
    /// A player who, each frame, presses every target tile of the row to clear (in bonus time,
    /// every bonus tile) on the screen, and holds a long tile until its +N shows.
    /// </summary>
    private IEnumerable<string> Play(int rows)
    {
        if (Game == null || !Game.isPlaying)
            throw new ArgumentException("no game is playing");
        // Counted from the current clear row: at clearRow 5, play 3 runs until clearRow reaches 8.
        int goal = Game.clearRow + rows;
        var held = new List<Tile>();
        for (int frame = 0; frame < 60 * 600 && !Quit && Game != null && Game.isPlaying && Game.clearRow < goal; frame++)
        {
            // A held tile is released once its text effect shows; ToList copies the selection
            // because held changes inside the loop.
            foreach (Tile tile in held.Where(t => t.objTextEffect.activeSelf).ToList())
            {
                Engine.Call(tile, "OnPointerUp", new PointerEventData());
                held.Remove(tile);
            }
            // Only a row on the screen can be touched.
            IEnumerable<TileRow> targets = (Game.isBonusPlaying ? Rows() : new[] { RowToClear() }).Where(r => r != null && r.transform.position.y < Game.GetCanvasScaleHeight());
            // ToList takes the targets before any press, because a press may change the tiles and
            // rows being read.
            foreach (Tile tile in targets.SelectMany(r => r.tiles).Where(t => t.isTargetTile).ToList())
            {
                Engine.Call(tile, "OnPointerDown", new PointerEventData());
                // A tile that shows its gradation after the press is a long tile, kept pressed
                // until its text effect appears.
                if (tile.objGradation.activeSelf)
                    held.Add(tile);
            }
            Engine.Frame(FrameLength);
        }
        // With no GameManager left, the result reads as game over; otherwise the row and score
        // reached are given.
        return new[] { Game == null ? "game over" : "cleared rows: " + Game.clearRow + ", score: " + Game.curScore };
    }

    private static IEnumerable<string> Show(Transform t, string indent)
    {
        var line = new StringBuilder(indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)"));
        Vector2 at = t.localPosition;
        if (at.x != 0 || at.y != 0)
            line.Append(" at " + at);
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null)
            line.Append(toggle.isOn ? " on" : " off");
        // As in Click, only the object's own components are listed, inactive ones included.
        foreach (Text text in t.gameObject.GetComponentsInChildren<Text>(true).Where(c => c.gameObject == t.gameObject))
            line.Append(" text=\"" + text.text + "\"");
        foreach (Image image in t.gameObject.GetComponentsInChildren<Image>(true).Where(c => c.gameObject == t.gameObject))
            line.Append(" image=" + (image.sprite == null ? "none" : image.sprite.name) + " " + image.color + (image.enabled ? "" : " hidden"));
        yield return line.ToString();
        // What is inside an inactive object is not seen.
        foreach (Transform child in t.Cast<Transform>().Where(c => t.gameObject.activeSelf))
            foreach (string s in Show(child, indent + "  "))
                yield return s;
    }
}
