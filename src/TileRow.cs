/*
 * Builds one row of four tiles from the chords that start at one song time, and watches the row as
 * it scrolls. SetData resets every tile and makes each chord a target on the tile at its Row. It
 * then lays the tiles out in four equal columns and applies bonus settings; row -1 also gets the
 * start button. Tiles report hits through DecreaseEnabledTileCount and CheckToIncreasRow, and
 * ProcessTile checks every frame for a missed row, a row ready to despawn and a cleared row.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// TileRow는 노트 key가 덩어리진 정도를 나타낸다. (Toy box)
/// </summary>
public class TileRow : MonoBehaviour
{
    public int currentRow { get; private set; }   // 타일 줄의 현재 번호
    /// <summary>
    /// Targets not yet hit: set to the chord count in SetData and lowered by each hit.
    /// </summary>
    private int enabledTileCount;
    private int TileIndex;

    public List<Tile> tiles;

    List<Chord> chords = new List<Chord>();
    public GameObject buttonStart;
    private int startIndex;

    private bool isBonusTile;

    /// <summary>
    /// Height of the tallest chord in rows; the row despawns only after that many row heights have
    /// scrolled past.
    /// </summary>
    private int longestTileSize = 1;

    public void SetData(List<Chord> listChord, int row, bool bonusTile, int tileIndex)
    {
        chords = listChord;
        currentRow = row;
        isBonusTile = bonusTile;
        TileIndex = tileIndex;
        longestTileSize = 1;

        for (int i = 0; i < tiles.Count; i++)
            tiles[i].ResetTile(this, currentRow);

        if (chords != null)
        {
            enabledTileCount = chords.Count;

            for (int i = 0; i < chords.Count; i++)
            {
                int chordRow = chords[i].Row;
                // Each chord's Row is the column index 0 to 3 chosen by GetRandomRow.
                tiles[chordRow].SetNoteData(chords[i].Notes, true, chords[i].SizeOfTile, TileIndex);
                longestTileSize = Mathf.Max(longestTileSize, chords[i].SizeOfTile);
            }
        }

        // 타일 크기 설정
        float width = MonoSingleton<GameManager>.Inst.GetCanvasScaleWidth() / 4;
        for (int i = 0; i < tiles.Count; i++)
        {
            // Columns are centred at -1.5, -0.5, 0.5 and 1.5 widths; with a 1080-wide canvas the
            // width is 270, which puts tile 0 at -405.
            tiles[i].transform.localPosition = new Vector3(-(width + width * 0.5f) + i * width, 0, 0);
            // Runs after SetNoteData, so the target flags are already in place.
            tiles[i].SetBaseData(isBonusTile);
        }

        if(currentRow == -1)
        {
            // Row -1 is the start row, and its button goes on a random column.
            SetStartButton(Random.Range(0, 4));
        }

        StartCoroutine(ProcessTile());
    }

    public void CheckToIncreasRow(int sizeOfTile = 1)
    {
        // Advances the clear row only when no targets are left; a long tile passes its size along.
        if (enabledTileCount == 0)
        {
            MonoSingleton<GameManager>.Inst.IncreaseClearRow(sizeOfTile);
        }
    }

    IEnumerator ProcessTile()
    {
        float height = GetComponent<RectTransform>().rect.height;
        while (true)
        {
            // checkFailurPos, raised by the tallest tile's height, is the despawn threshold;
            // checkDestroyPos, one row high, is the miss threshold.
            Vector3 checkFailurPos = transform.position;
            checkFailurPos.y += height * longestTileSize;

            Vector3 checkDestroyPos = transform.position;
            checkDestroyPos.y += height;

            // The row scrolled past the line while it still had targets: a missed tile ends the
            // game, once, as a stopped game is not failed again.
            if (MonoSingleton<GameManager>.Inst.tileRowContainer.parent.position.y > transform.TransformPoint(checkDestroyPos).y && enabledTileCount > 0 && MonoSingleton<GameManager>.Inst.isPlaying)
            {
                // Lines this row up with the background over 0.5 seconds, then blinks all four
                // tiles.
                Vector3 gap = MonoSingleton<GameManager>.Inst.ImgBG.transform.position - transform.position;
                MonoSingleton<GameManager>.Inst.tileRowContainer.transform.DOLocalMoveY(MonoSingleton<GameManager>.Inst.tileRowContainer.transform.localPosition.y + transform.InverseTransformVector(gap).y, 0.5f);

                for (int i = 0; i < tiles.Count; i++)
                    StartCoroutine(tiles[i].ProcessTileFail(true));

                MonoSingleton<GameManager>.Inst.FailGame();
            }

            // Despawns once even the tallest tile has scrolled past and nothing is left to hit.
            if (MonoSingleton<GameManager>.Inst.tileRowContainer.parent.position.y > transform.TransformPoint(checkFailurPos).y && enabledTileCount <= 0)
            {
                SpawnString.Despawn(this.gameObject);
            }

            // An empty or finished row that is the clear row is passed here with size 1.
            if(MonoSingleton<GameManager>.Inst.IsClearRow(currentRow))
            {
                CheckToIncreasRow();
            }

            yield return null;
        }
    }

    public void DecreaseEnabledTileCount()
    {
        enabledTileCount--;
    }

    public void OnPressButtonGameStart()
    {
        // Starting the game also presses every target in this row, so the first row counts as hit.
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)initialLaunchFunnelStep.GamePlayStart, -1, "N/A", -1);
        MonoSingleton<GameManager>.Inst.OnPressButtonStart();

        if (chords != null)
        {
            for (int i = 0; i < chords.Count; i++)
            {
                int tileIndex = chords[i].Row;
                if (tiles[tileIndex].isTargetTile)
                {
                    tiles[tileIndex].OnPointerDown();
                }
            }
        }

        buttonStart.SetActive(false);
    }

    public void SetStartButton()
    {
        // Places the button on each chord's column in turn, so it ends on the last chord's column.
        for (int i = 0; i < chords.Count; i++)
        {
            int tileIndex = chords[i].Row;
            SetStartButton(tileIndex);
        }
    }

    void SetStartButton(int index)
    {
        buttonStart.SetActive(true);
        buttonStart.transform.position = tiles[index].transform.position;
        startIndex = index;
    }

    public void OnDespawned()
    {
        // Calls ResetTile with no row, which clears each tile's link to this row.
        for (int i = 0; i < tiles.Count; i++)
            tiles[i].ResetTile();
    }
}
