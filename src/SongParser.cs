/*
 * Turns a song JSON into a timetable of tile chords, then answers which chords, tier markers and
 * loop changes apply for a running row counter. ParseTheSong fills dicChord,
 * listUpgradePointOfTier and listScoreByEachTier from the note list, calling GetRandomRow and
 * AddChordData for each tile, and outside test mode it then loads the game scene. GetChords,
 * GetUpgradePointOfTier and IsEndOfSong turn an order number into song time as order times
 * singleKeyDuration, wrapped by durationOfSong, so the song repeats. Times are rounded to three
 * decimals on both sides so the lookups match.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SongParser : MonoSingleton<SongParser>
{
    /// <summary>
    /// When set, Start loads a song typed into inputField, target tiles on the clear row hit
    /// themselves, and parsing does not load the game scene.
    /// </summary>
    public bool isTestTool;
    public InputField inputField;
    public Text feedback;

    // BPM (Beats per minute)
    public int bpm;                     // 현재 곡 BPM
    public int bpmIncrementPerLoop;     // BPM이 증가하는 정도
    public int rushBPM;                 // -2 구간의 BPM
    public int rushBPMIncrementPerLoop; // -2 구간의 BPM 이 증가하는 정도
    /// <summary>
    /// Set to the track duration plus ten singleKeyDuration, which adds 2.5 at the default 0.25,
    /// and used as the length of one loop.
    /// </summary>
    public double durationOfSong; // 곡 길이

    /// <summary>
    /// Number of completed passes through durationOfSong. IsEndOfSong rewrites it and ResetData
    /// clears it, and Tile subtracts that many song lengths when placing notes.
    /// </summary>
    public int loop;

    public Music curMusic;

    /// <summary>
    /// Maps a rounded tile start time to every chord that starts then; a double tile puts two
    /// chords under one key.
    /// </summary>
    Dictionary<double, List<Chord>> dicChord = new Dictionary<double, List<Chord>>();
    /// <summary>
    /// Times of notes whose key ends in "-1", in file order; GetUpgradePointOfTier looks them up.
    /// </summary>
    public List<double> listUpgradePointOfTier = new List<double>();

    public float singleKeyDuration = 0.25f; // 4분 음표의 길이
    /// <summary>
    /// Cumulative score at each tier marker, followed by three entries derived from the first and
    /// third.
    /// </summary>
    public List<int> listScoreByEachTier = new List<int>();

    /// <summary>
    /// Columns taken by the previous tile, one or two for a double tile; ParseTheSong does not
    /// clear it.
    /// </summary>
    List<int> listPrevRow = new List<int>();

    public override void Awake()
    {
        base.Awake();

        // Keeps the parsed chords alive across the scene load that ParseTheSong starts.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        if(isTestTool)
        {
            OnValueChanged();
        }
    }

    public void OnValueChanged()
    {
        JSONNode json = null;

        // Reads dataPath/Resources/<typed name>.txt straight from disk; if the file is missing,
        // json stays null.
        if(inputField != null && File.Exists(Path.Combine(Application.dataPath, "Resources", inputField.text + ".txt")))
        {
            json = JSON.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", inputField.text + ".txt")));
        }

        if(json == null)
        {
            if(feedback != null)
            {
                feedback.text = "파일이 없어요.";
            }

            return;
        }

        if(feedback != null)
        {
            feedback.text = "굿!";
        }

        ParseTheSong(json);
    }

    public void ParseTheSong(TextAsset textAsset, Music music)
    {
        // Stored first, because Tile reads its Tier when it places bonus tiles.
        curMusic = music;

        ParseTheSong(JSON.Parse(textAsset.text));
    }

    // json 은 MidiToJSON 으로 만든다.
    public void ParseTheSong(JSONNode jsonData)
    {
        // 초기화
        dicChord.Clear();
        // dicChord and both lists are emptied so a new parse starts fresh; listPrevRow and loop
        // are left as they are.
        listUpgradePointOfTier.Clear();
        listScoreByEachTier.Clear();

        // BPM 을 획득
        string[] bpms = ((string)jsonData["header"]["bpm"]).Split(',');
        // Both header fields must hold at least two comma-separated numbers. The first PPQ value
        // fills bpmIncrementPerLoop, and a field that fails to parse leaves its target at 0.
        string[] ppqs = ((string)jsonData["header"]["PPQ"]).Split(',');
        int.TryParse(bpms[0], out bpm);
        int.TryParse(ppqs[0], out bpmIncrementPerLoop);
        int.TryParse(bpms[1], out rushBPM);
        int.TryParse(ppqs[1], out rushBPMIncrementPerLoop);

        foreach (JSONNode trackData in jsonData["tracks"])
        {
            // Only tracks with a positive duration are read. With several such tracks, the last
            // one sets durationOfSong and all of them add chords.
            if (trackData["duration"].AsFloat > 0)
            {
                // singleKeyDuration 이 0.1 일 경우 중간 계산에 오차가 많이 발생해서 16 으로 나누어 떨어질 수 있게 보정하는 코드
                durationOfSong = RoundNumber(trackData["duration"].AsFloat + singleKeyDuration * 10f);

                List<Note> notes = new List<Note>();
                foreach (JSONNode noteData in trackData["notes"])
                {
                    Note note = new Note();
                    // Time and duration are rounded the same way as the lookup keys in GetChords.
                    note.SetData((string)noteData["name"], RoundNumber(noteData["time"].AsDouble), RoundNumber(noteData["duration"].AsDouble));
                    notes.Add(note);
                }

                int score = 0;
                double upgradePointOfTier = -1;

                for (int i = 0; i < notes.Count; i++)
                {
                    // A key ending in "0" opens a tile, and the notes after it, up to the next
                    // such key, are the sounds it plays. Notes before the first tile key are
                    // skipped.
                    if (notes[i].Key.EndsWith("0"))
                    {
                        List<Note> keysInTile = new List<Note>();

                        int nLoopIndex = i;
                        while(nLoopIndex + 1 < notes.Count && notes[nLoopIndex + 1].Key.EndsWith("0") == false)
                        {
                            // A key ending in "-1" is a tier marker rather than a sound: its time
                            // is recorded and it is left out of the tile.
                            if(notes[nLoopIndex + 1].Key.EndsWith("-1"))
                            {
                                upgradePointOfTier = notes[nLoopIndex + 1].Time;
                                listUpgradePointOfTier.Add(notes[nLoopIndex + 1].Time);
                                nLoopIndex++;
                                continue;
                            }

                            Note newNote = new Note();
                            newNote.SetData(notes[nLoopIndex + 1].Key, notes[nLoopIndex + 1].Time, notes[nLoopIndex + 1].Duration);
                            keysInTile.Add(newNote);
                            nLoopIndex++;
                        }

                        // Tile length in rows: a duration of 0.5 at 0.25 per row gives 2.
                        int sizeOfTile = (int)RoundNumber(notes[i].Duration / singleKeyDuration);

                        bool isDoubleTile = notes[i].Key == "D0" || notes[i].Key == "F0";

                        // Picked before the split so the two halves of a double tile get columns
                        // two apart, such as 1 and 3.
                        int row = GetRandomRow(isDoubleTile);

                        if(isDoubleTile)
                        {
                            // 겹치는 타일을 두 개로 나누기 위해 값을 분리한다.
                            List<Note> firstKeysInTile = new List<Note>();
                            List<Note> secondKeysInTile = new List<Note>();

                            for (int k = 0; k < keysInTile.Count; k++)
                            {
                                // Range(0, 2) returns 0 or 1, so each sound goes to either half
                                // with equal chance; a half may end up empty.
                                if (UnityEngine.Random.Range(0, 2) == 0)
                                {
                                    firstKeysInTile.Add(keysInTile[k]);
                                }
                                else
                                {
                                    secondKeysInTile.Add(keysInTile[k]);
                                }
                            }

                            AddChordData(firstKeysInTile, notes[i].Time, sizeOfTile, row, ref score);
                            AddChordData(secondKeysInTile, notes[i].Time, sizeOfTile, (row + 2) % 4, ref score);
                        }
                        else
                        {
                            AddChordData(keysInTile, notes[i].Time, sizeOfTile, row, ref score);
                        }

                        // Logged when this tile starts at the last marker time seen, including a
                        // marker found among this tile's own notes; the score already counts this
                        // tile.
                        if (notes[i].Time == upgradePointOfTier)
                        {
                            listScoreByEachTier.Add(score);
                        }

                        // Skips the notes consumed above, so the loop's i++ lands on the next tile
                        // key.
                        i = nLoopIndex;
                    }
                }
            }
        }

        // Needs at least three logged scores. With 10, 25 and 40 this appends 50, 80 and 120.
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[0]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2] + listScoreByEachTier[2]);

        if (isTestTool == false)
        {
            // 다른 곳에서는 곡 파싱 기능 쓰지 않기 때문에 여기서 호출한다.
            SceneControlManager.Inst.LoadScene(SceneType.Game, SceneChangeEffect.Loading, default(Color));
        }
    }

    private void AddChordData(List<Note> notes, double key, int sizeOfTile, int row, ref int score)
    {
        // Each chord is worth twice its size minus one: 1 for a single row, 5 for three rows. key
        // is the tile's start time.
        score += sizeOfTile * 2 - 1;

        Chord newChord = new Chord();
        newChord.SetData(notes, sizeOfTile, row);

        if (dicChord.ContainsKey(key))
        {
            dicChord[key].Add(newChord);
        }
        else
        {
            dicChord.Add(key, new List<Chord>() { newChord });
        }
    }

    /// <summary>
    /// Picks a column the previous tile did not use. A double tile also avoids the column opposite
    /// each previous one, and it reserves its own pair for the next call.
    /// </summary>
    private int GetRandomRow(bool isDoubleTile)
    {
        List<int> candidate = new List<int>() { 0, 1, 2, 3 };

        foreach (int prevRow in listPrevRow)
        {
            candidate.Remove(prevRow);

            if (isDoubleTile)
            {
                candidate.Remove((prevRow + 2) % 4);
            }
        }

        // The list is never empty. At most a column and its opposite were used before, and a
        // double tile removes such pairs together, so at least two columns remain.
        int chosenRow = candidate[UnityEngine.Random.Range(0, candidate.Count)];

        listPrevRow.Clear();

        listPrevRow.Add(chosenRow);

        if (isDoubleTile)
        {
            listPrevRow.Add((chosenRow + 2) % 4);
        }

        return chosenRow;
    }

    public bool IsEndOfSong(int order)
    {
        int prevLoop = loop;
        // With durationOfSong 60 and 0.25 per row, order 240 gives loop 1. The first call that
        // sees the new value returns true, and later ones return false.
        loop = (int)((order * singleKeyDuration) / durationOfSong);

        if (prevLoop != loop)
        {
            return true;
        }

        return false;
    }

    public List<Chord> GetChords(int order)
    {
        // Order 250 with a song length of 60 gives 62.5 % 60 = 2.5, which selects the chords
        // starting at 2.5. Returns null when no tile starts there.
        double key = RoundNumber((order * singleKeyDuration) % durationOfSong);

        if (dicChord.ContainsKey(key))
        {
            return dicChord[key];
        }

        return null;
    }

    public bool GetUpgradePointOfTier(int order)
    {
        double key = RoundNumber((order * singleKeyDuration) % durationOfSong);

        if (listUpgradePointOfTier.Contains(key))
        {
            return true;
        }

        return false;
    }

    private double RoundNumber(double num)
    {
        // Math.Round with no mode rounds halves to even.
        return Math.Round(num, 3);
    }

    public void ResetData()
    {
        // IsEndOfSong compares against this stored count, so it restarts from 0.
        loop = 0;
    }
}
