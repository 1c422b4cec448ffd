// The host's scenes and prefabs: what the Unity editor would hold, built with the game's real
// classes and wired as their fields ask. Art and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's object tree in code through Engine. MakePrefabs has to run before Lobby or
/// Game, since both read the prefab fields it sets.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The twelve note names of an octave, sharps included; MakeSound joins them with octaves 0 to
    /// 8 into clip names C0 to B8.
    /// </summary>
    private static readonly string[] KeyNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

    private static GameObject tileRowPrefab, effectPrefab, musicItemPrefab;

    /// <summary>
    /// Every object is treated as a RectTransform. Parenting keeps local values, and then the
    /// anchored position and size are set, zero by default.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float width = 0, float height = 0)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        var rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    private static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    private static Text MakeText(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(Make(name, parent));
        t.text = text;
        return t;
    }

    /// <summary>
    /// Returns the object it hid, so the call can wrap Make inline.
    /// </summary>
    private static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Names sprites by prefix and index: Sprites("BG", 3) gives BG0, BG1 and BG2.
    /// </summary>
    private static List<Sprite> Sprites(string prefix, int count)
    {
        return Enumerable.Range(0, count).Select(i => new Sprite(prefix + i)).ToList();
    }

    /// <summary>The prefabs, made apart from every scene; SpawnString finds its own in Resources.</summary>
    public static void MakePrefabs()
    {
        // A row is 1080 wide and 285 high and holds four tiles 270 wide, which together span its
        // 1080.
        tileRowPrefab = Engine.MakePrefab(Make("TileRow", null, 0, 0, 1080, 285));
        TileRow row = Add<TileRow>(tileRowPrefab);
        row.tiles = new List<Tile>();
        for (int i = 0; i < 4; i++)
        {
            GameObject go = Make("Tile" + i, tileRowPrefab.transform, 0, 0, 270, 285);
            Tile tile = Add<Tile>(go);
            tile.tileImage = Add<Image>(go);
            tile.rightHitColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            tile.effClickLongTile = Hidden(Make("EffClickLongTile", go.transform));
            // Gradation and TextEffect start hidden. The host's player treats Gradation shown
            // after a press as a long tile, and TextEffect shown as the moment to release it.
            tile.objGradation = Hidden(Make("Gradation", go.transform));
            Add<Image>(Make("Gradient", tile.objGradation.transform));
            Add<Image>(Make("Line", tile.objGradation.transform));
            tile.objTextEffect = Hidden(Make("TextEffect", go.transform));
            MakeText("Text", tile.objTextEffect.transform);
            tile.sprBonusTile = new Sprite("BonusTile");
            tile.TouchSpace = Make("TouchSpace", go.transform);
            tile.TouchSpaceEmpty = Make("TouchSpaceEmpty", go.transform);
            row.tiles.Add(tile);
        }
        // The start button starts hidden and is the size of one tile.
        row.buttonStart = Hidden(Make("ButtonStart", tileRowPrefab.transform, 0, 0, 270, 285));
        // Stored under the enum's name, which is the key SpawnString.Spawn passes to
        // Resources.Load.
        Engine.Resources[SpawnStringType.TileRow.ToString()] = tileRowPrefab;
        // The other two spawned types get empty prefabs with no components.
        foreach (SpawnStringType type in new[] { SpawnStringType.LongTileSoundSpot, SpawnStringType.ClickBonusTileEffect })
            Engine.Resources[type.ToString()] = Engine.MakePrefab(Make(type.ToString()));
        // One empty effect prefab, given to all three effect fields of the Game scene.
        effectPrefab = Engine.MakePrefab(Make("Effect"));

        musicItemPrefab = Engine.MakePrefab(Make("MusicItem", null, 0, 0, 1000, 200));
        UIMusicItem item = Add<UIMusicItem>(musicItemPrefab);
        item.textTitle = MakeText("Title", musicItemPrefab.transform);
        item.textComposer = MakeText("Composer", musicItemPrefab.transform);
        item.textHighestScore = MakeText("HighestScore", musicItemPrefab.transform);
        item.objLock = Make("Lock", musicItemPrefab.transform);
        // Price is a child of Lock, so hiding the lock for an unlocked song hides the price too.
        item.textPrice = MakeText("Price", item.objLock.transform);
    }

    private static void MakeSound()
    {
        // Both scenes call this, and each makes its own Sound object.
        SoundKeyManager sound = Add<SoundKeyManager>(Make("Sound"));
        sound.audioSource = Add<AudioSource>(sound.gameObject);
        // Nine octaves of twelve keys give 108 clip names, followed by one clip for each SFXIndex
        // name, the names SoundSFX passes on.
        IEnumerable<string> keys = Enumerable.Range(0, 9).SelectMany(octave => KeyNames.Select(key => key + octave));
        sound.sounds = keys.Concat(Enum.GetNames(typeof(SFXIndex))).Select(n => new AudioClip(n)).ToList();
    }

    private static Transform MakeCanvas()
    {
        // The anchored position 540, 960 is half of the 1080 by 1920 size, which is the canvas's
        // centre.
        GameObject canvas = Make("Canvas", null, 540, 960, 1080, 1920);
        Add<CanvasScaler>(canvas);
        return canvas.transform;
    }

    public static void Lobby()
    {
        GameObject managers = Make("Managers");
        Add<SongParser>(managers);
        SongData songData = Add<SongData>(managers);
        // Every .txt file in src/Resources is a song. Ordinal sorting fixes their order, and each
        // file's name without its extension becomes its asset name and its title.
        string[] files = Directory.GetFiles(Path.Combine(Application.dataPath, "Resources"), "*.txt").OrderBy(f => f, StringComparer.Ordinal).ToArray();
        songData.listMusicFile = files.Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) }).ToList();
        songData.listMusicTitle = songData.listMusicFile.Select(f => f.name).ToList();
        // Every list holds one entry per file, so they stay aligned by index: no composer, price
        // 0, unlocked and never played.
        songData.listMusicComposer = files.Select(f => "").ToList();
        songData.listMusicPrice = files.Select(f => 0).ToList();
        songData.listMusicLock = files.Select(f => false).ToList();
        songData.listMusicPlayCount = files.Select(f => 0).ToList();
        Add<PlayerDataManager>(managers);
        TileData tileData = Add<TileData>(managers);
        // Five sprites each, one per tile look; the selector below reads the first five single
        // tiles.
        tileData.listSingleTile = Sprites("SingleTile", 5);
        tileData.listLongTile = Sprites("LongTile", 5);

        PopupManager popups = Add<PopupManager>(Make("PopupManager"));
        popups.listPopup = new List<UIPopup>();
        // Popups are added in enum order, so listPopup[(int)type] in PopupManager.Open returns the
        // popup of that type.
        foreach (PopupType type in Enum.GetValues(typeof(PopupType)))
        {
            GameObject go = Hidden(Make(type.ToString(), popups.transform));
            // Only the tutorial and result popups get their own classes, and the result popup also
            // gets the texts it fills in.
            UIPopup popup = type == PopupType.PopupTutorial ? Add<UIPopupTutorial>(go) : type == PopupType.PopupGameResult ? Add<UIPopupGameResult>(go) : Add<UIPopup>(go);
            if (popup is UIPopupGameResult result)
            {
                result.textTier = MakeText("Tier", go.transform);
                result.textScore = MakeText("Score", go.transform);
                result.textJewel = MakeText("Jewel", go.transform);
                result.textBPM = MakeText("BPM", go.transform);
                result.textRetryCount = MakeText("RetryCount", go.transform);
            }
            popups.listPopup.Add(popup);
        }
        MakeSound();

        Transform canvas = MakeCanvas();
        UILobby lobby = Add<UILobby>(Make("Lobby", canvas));
        GameObject musicPanel = Make("MusicPanel", lobby.transform, 0, -370, 1080, 1500);
        lobby.scrollRectMusic = Add<ScrollRect>(musicPanel);
        Add<EventTrigger>(musicPanel);
        // The list is its own content, so song items are instantiated as its children.
        UIMusicList list = Add<UIMusicList>(Make("List", musicPanel.transform, 0, 700));
        list.content = list.transform;
        list.itemPrefab = musicItemPrefab.GetComponent<UIMusicItem>();

        GameObject tilePanel = Make("TilePanel", lobby.transform, 0, 320, 1080, 400);
        lobby.scrollRectTile = Add<ScrollRect>(tilePanel);
        lobby.objTileContent = Make("TileContent", tilePanel.transform);
        lobby.objSelectFrame = Make("SelectFrame", tilePanel.transform);
        lobby.objSelectedTile = Make("SelectedTile", tilePanel.transform);

        UITileSelector selector = Add<UITileSelector>(Make("TileSelector", lobby.objTileContent.transform));
        selector.panel = (RectTransform)Make("Panel", selector.transform).transform;
        selector.tileNames = new[] { "Classic", "Wood", "Marble", "Neon", "Gold" };
        // Five names give five panels at x = 195 * i (0, 195, 390, 585 and 780), each 180 wide and
        // so 15 apart. The loop below needs listSingleTile to hold at least five sprites.
        selector.tiles = selector.tileNames.Select((n, i) => Make(n, selector.panel, i * 195, 0, 180, 180)).ToArray();
        for (int i = 0; i < 5; i++)
            Add<Image>(selector.tiles[i]).sprite = tileData.listSingleTile[i];
        selector.center = (RectTransform)Make("Center", selector.transform).transform;
        selector.imgSelectedTile = Add<Image>(Make("SelectedTileImage", lobby.objSelectedTile.transform));
        selector.textSelectedTileName = MakeText("SelectedTileName", lobby.objSelectedTile.transform);
        selector.rightArrow = Make("RightArrow", selector.transform);
        selector.leftArrow = Make("LeftArrow", selector.transform);
        // The carousel is a horizontal scroll view: a drag moves its panel along x.
        EventTrigger carousel = Add<EventTrigger>(selector.gameObject);
        AddEntry(carousel, EventTriggerType.BeginDrag, d => selector.BeginDrag());
        // Each drag step adds the pointer's delta.x to the panel's x and pins y to 0, so a drag of
        // -200 from x 0 leaves the panel at -200.
        AddEntry(carousel, EventTriggerType.Drag, d => selector.panel.anchoredPosition = new Vector2(selector.panel.anchoredPosition.x + ((PointerEventData)d).delta.x, 0));
        AddEntry(carousel, EventTriggerType.EndDrag, d => selector.EndDrag());

        UITopMenu topMenu = Add<UITopMenu>(Make("TopMenu", canvas, 0, 900));
        topMenu.toggleSound = Add<Toggle>(Make("ToggleSound", topMenu.transform));
        topMenu.effDecreaseJewel = Make("EffDecreaseJewel", topMenu.transform);
    }

    private static void AddEntry(EventTrigger trigger, EventTriggerType type, Action<BaseEventData> call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(call);
        trigger.triggers.Add(entry);
    }

    public static void Game()
    {
        Transform canvas = MakeCanvas();
        GameManager game = Add<GameManager>(Make("GameManager"));
        game.canvasScaler = canvas.GetComponent<CanvasScaler>();
        game.ImgBG = Add<Image>(Make("BG", canvas, 0, 0, 1080, 1920));
        game.arraySpriteBG = Sprites("BG", 3).ToArray();
        // The board's pivot is its bottom middle, and it sits 960 below the canvas centre, which
        // is half the canvas's 1920 height.
        GameObject board = Make("Board", canvas, 0, -960, 1080, 1920);
        ((RectTransform)board.transform).pivot = new Vector2(0.5f, 0);
        // The host reads this container's children as the tile rows.
        game.tileRowContainer = Make("Rows", board.transform).transform;
        game.tileRowPrefab = tileRowPrefab.GetComponent<TileRow>();

        game.UITier = Make("UITier", canvas, 0, 700);
        // Three stars and three crowns are placed at x = (i - 1) * 100, that is -100, 0 and 100.
        game.ObjTierStar = Enumerable.Range(0, 3).Select(i => Make("Star" + i, game.UITier.transform, (i - 1) * 100)).ToArray();
        game.ObjTierCrown = Enumerable.Range(0, 3).Select(i => Make("Crown" + i, game.UITier.transform, (i - 1) * 100)).ToArray();
        game.textScore = MakeText("Score", canvas, "0");
        game.textDesc = MakeText("Desc", canvas);
        game.UIJewel = Make("UIJewel", canvas, 400, 850);
        MakeText("Count", game.UIJewel.transform, "0");
        game.EffDecreaseJewel = game.EffStarOn = game.EffCrownOn = effectPrefab;
        MakeSound();
    }
}
