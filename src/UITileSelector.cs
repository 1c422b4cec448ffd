/*
 * A horizontal carousel picks a tile by finding which one lies nearest the center marker. Start
 * turns on 3 or 5 tiles depending on account age and measures their spacing. It then places the
 * panel at the saved tile index. Each Update wraps far-off tiles to the opposite end so the
 * carousel loops. It enlarges the nearest tile, saves and reports a change of selection, and eases
 * the panel onto that tile unless a drag is active. The arrow and index methods only move the
 * panel, and Update derives the selection from the new position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITileSelector : MonoBehaviour
{
    [Header("UI")]
    public RectTransform panel;
    public GameObject[] tiles;
    public string[] tileNames;
    public RectTransform center;
    public Image imgSelectedTile;
    public Text textSelectedTileName;
    public GameObject rightArrow;
    public GameObject leftArrow;

    [Header("Data")]
    public float spacingTile = 195f;

    private float[] distance;
    private float[] distReposition;

    private bool dragging;

    private int bttnDistance;
    private int minButtonNum;
    private int bttnLength;

    private float lerpSpeed = 20f;

    Vector3 ScaleSelected = Vector3.one;
    Vector3 ScaleUnselected = new Vector3(0.6f, 0.6f, 0.6f);

    private int selectedTileIndex;

    #region Mono

    private void Start()
    {
        // Five tiles show once GetDurationAfterAccountCreated() returns at least 1. The tiles
        // array needs at least that many entries.
        int activeTileCount = 3;

        // set up
        if (AppEventCommonParameters.GetDurationAfterAccountCreated() >= 1)
        {
            activeTileCount = 5;
        }

        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].SetActive(false);
        }

        for (int i = 0; i < activeTileCount; i++)
        {
            tiles[i].SetActive(true);
        }

        // init
        bttnLength = activeTileCount;
        distance = new float[bttnLength];
        distReposition = new float[bttnLength];

        // Spacing comes from the anchored X of the first two tiles. For example, tiles at 0 and
        // 195 give 195.
        bttnDistance = (int)Mathf.Abs(tiles[1].GetComponent<RectTransform>().anchoredPosition.x - tiles[0].GetComponent<RectTransform>().anchoredPosition.x);

        // The panel is offset by -index × spacing, so index 2 with spacing 195 puts it at -390.
        panel.anchoredPosition = new Vector2(MonoSingleton<PlayerDataManager>.Inst.TileIndex * -bttnDistance, 0f);
        selectedTileIndex = MonoSingleton<PlayerDataManager>.Inst.TileIndex;

        imgSelectedTile.sprite = tiles[selectedTileIndex].GetComponent<Image>().sprite;
        textSelectedTileName.text = tileNames[selectedTileIndex];

        ControlArrows();
    }

    private void Update()
    {
        // Calculate Selected Tile
        for (int i = 0; i < bttnLength; i++)
        {
            distReposition[i] = center.GetComponent<RectTransform>().position.x - tiles[i].GetComponent<RectTransform>().position.x;
            distance[i] = Mathf.Abs(distReposition[i]);

            // With 3 tiles and spacingTile 195 the threshold is 380. A tile more than 380 left of
            // center jumps right by 3 × bttnDistance to the far end.
            if (distReposition[i] > spacingTile * (bttnLength - 1) - 10f)
            {
                float curX = tiles[i].GetComponent<RectTransform>().anchoredPosition.x;
                float curY = tiles[i].GetComponent<RectTransform>().anchoredPosition.y;
                Vector2 newAnchoredPos = new Vector2(curX + (bttnLength * bttnDistance), curY);
                tiles[i].GetComponent<RectTransform>().anchoredPosition = newAnchoredPos;
            }

            // This mirrors the case above, sending a tile that is far right of center to the left
            // end.
            if (distReposition[i] < -(spacingTile * (bttnLength - 1) - 10f))
            {
                float curX = tiles[i].GetComponent<RectTransform>().anchoredPosition.x;
                float curY = tiles[i].GetComponent<RectTransform>().anchoredPosition.y;
                Vector2 newAnchoredPos = new Vector2(curX - (bttnLength * bttnDistance), curY);
                tiles[i].GetComponent<RectTransform>().anchoredPosition = newAnchoredPos;
            }
        }

        // Set tile buttons
        float minDistance = Mathf.Min(distance);

        for (int i = 0; i < bttnLength; i++)
        {
            // Exact equality works because minDistance is copied from this array. If tiles tie,
            // each is enlarged and the last one becomes minButtonNum.
            if (minDistance == distance[i]) // selected
            {
                minButtonNum = i;
                tiles[i].transform.localScale = ScaleSelected;

                // This block runs only when the nearest tile changes. The event is sent before
                // SetTileIndex, so it still receives the previous saved index.
                if (selectedTileIndex != minButtonNum)
                {
                    SoundSFX.Play(SFXIndex.Click, false);

                    selectedTileIndex = minButtonNum;
                    MonoSingleton<AppEventManager>.Inst.SendAppEventTileChanged(MonoSingleton<PlayerDataManager>.Inst.TileIndex, selectedTileIndex);
                    MonoSingleton<PlayerDataManager>.Inst.SetTileIndex(selectedTileIndex);

                    imgSelectedTile.sprite = tiles[minButtonNum].GetComponent<Image>().sprite;
                    textSelectedTileName.text = tileNames[minButtonNum];
                    ControlArrows();
                }
            }
            else
            {
                tiles[i].transform.localScale = ScaleUnselected;
            }
        }

        if (!dragging)
        {
            // The target negates the tile's anchored X, so it also follows tiles that have been
            // wrapped.
            LerpToBttn(-tiles[minButtonNum].GetComponent<RectTransform>().anchoredPosition.x);
        }
    }

    #endregion

    #region SelectTile

    /// <summary>
    /// Each frame covers deltaTime × lerpSpeed of the remaining gap: at 60 fps and speed 20 that is
    /// a third. The panel snaps exactly once within 5 units. Mathf.Lerp clamps the fraction at 1.
    /// </summary>
    private void LerpToBttn(float position)
    {
        float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * lerpSpeed);

        if (Mathf.Abs(position - newX) < 5f)
        {
            newX = position;
        }

        Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);

        panel.anchoredPosition = newPosition;
    }

    /// <summary>
    /// The panel jumps instantly, and Update then selects whichever tile is nearest center. The
    /// index is not range-checked here.
    /// </summary>
    public void SelectTileWithIndex(int index)
    {
        panel.anchoredPosition = new Vector2(index * -bttnDistance, 0f);
    }

    /// <summary>
    /// The index is clamped to 0..bttnLength-1, so the arrows stop at the ends instead of wrapping.
    /// </summary>
    public void SelectTileWithArrow(bool isRight)
    {
        int index = 0;
        if (isRight)
        {
            index = Mathf.Min(selectedTileIndex + 1, bttnLength - 1);
        }
        else
        {
            index = Mathf.Max(selectedTileIndex - 1, 0);
        }

        panel.anchoredPosition = new Vector2(index * -bttnDistance, 0f);
    }

    #endregion

    #region Drag

    public void BeginDrag()
    {
        dragging = true;
    }

    public void EndDrag()
    {
        // The faster snap speed stays at 50 after the first drag ends, since nothing here sets it
        // back.
        lerpSpeed = 50f;
        dragging = false;
    }

    #endregion

    #region Arrows

    /// <summary>
    /// The left arrow hides at the first tile and the right arrow at the last one.
    /// </summary>
    private void ControlArrows()
    {
        if (selectedTileIndex == 0)
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(true);
        }
        else if (selectedTileIndex == bttnLength - 1)
        {
            rightArrow.SetActive(false);
            leftArrow.SetActive(true);
        }
        else
        {
            leftArrow.SetActive(true);
            rightArrow.SetActive(true);
        }
    }

    #endregion
}
