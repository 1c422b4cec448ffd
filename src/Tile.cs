/*
 * Drives one cell of a TileRow: the row resets and fills it, and it turns presses into hits,
 * misses and bonus pickups. TileRow calls ResetTile, then SetNoteData for chord cells, then
 * SetBaseData, which reads the target flag that SetNoteData set. A correct press lowers the row's
 * target count, lets the row advance GameManager's clear row, and starts PlayNotes. Long tiles
 * also grow a press effect until released or full. A wrong press flashes the tile and fails the
 * game.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private TileRow parentTileRow;   // 부모 타일 줄
    /// <summary>
    /// True while the tile still waits to be hit; a hit clears it, and so does ResetTile.
    /// </summary>
    public bool isTargetTile { get; private set; }
    public Image tileImage;          // 타일 버튼
    public Color rightHitColor;
    List<Note> notes = new List<Note>();
    /// <summary>
    /// currentTime at the press; PlayNotes measures note delays from it.
    /// </summary>
    private double PressedTime;

    /// <summary>
    /// Row number given by TileRow, compared with GameManager's clear row to decide whether a press
    /// counts.
    /// </summary>
    private int currentRow;

    private Color wrongHitColor = Color.red;   // 틀린 타일 터치
    private Color clear = Color.clear;
    private Color white = Color.white;

    /// <summary>
    /// Indexes of notes PlayNotes has already sounded, so each note plays once.
    /// </summary>
    List<int> playedNoteIndex = new List<int>();
    /// <summary>
    /// Set for every tile of a bonus row. A target tile in such a row is handled as a bonus pickup
    /// when pressed.
    /// </summary>
    private bool isBonusTile;

    /// <summary>
    /// Length in rows: 1 after ResetTile, above 1 for long tiles.
    /// </summary>
    private int sizeOfTile;
    /// <summary>
    /// Handle of the running PlayNotes, so a release or reset can stop it.
    /// </summary>
    Coroutine playNote;

    /// <summary>
    /// Keeps ProcessLongTileEffect looping; a release clears it.
    /// </summary>
    private bool PressingTile;          // 타일 누르는 중

    public GameObject effClickLongTile;     // 롱 타일 클릭 시 이펙트
    public GameObject objGradation;         // 타일 중앙에 세로 그레이디언트
    public GameObject objTextEffect;        // +1, +3 등 각종 보너스 텍스트 이펙트

    GameObject effBonusTile;                // 보너스 타일 클릭 시 이펙트
    public Sprite sprBonusTile;             // 보너스 타일 스프라이트, TileData에 넣지 않은 이유는 보너스 타일은 한줄에 하나 씩만 나오기 때문에 다른 곳에 저장한다.

    public GameObject TouchSpace;
    public GameObject TouchSpaceEmpty;

    /// <summary>
    /// Unit cell size, read once in Awake. Long tiles multiply the height by their size, and
    /// ResetTile restores it.
    /// </summary>
    private float height;
    private float width;

    /// <summary>
    /// Pooled markers along a long tile, despawned in ResetTile.
    /// </summary>
    List<GameObject> listLongTileSoundSpot = new List<GameObject>();
    Vector3 zero = Vector3.zero;
    Vector3 one = Vector3.one;

    string strPlus = "+";

    private void Awake()
    {
        height = GetComponent<RectTransform>().rect.height;
        width = GetComponent<RectTransform>().rect.width;
    }

    private void Start()
    {
        // In the test tool, a target tile on the clear row hits itself on Start, taking the same
        // steps as a correct press but without the score calls.
        if (MonoSingleton<SongParser>.Inst.isTestTool)
        {
            if(isTargetTile)
            {
                if(MonoSingleton<GameManager>.Inst.IsClearRow(currentRow))
                {
                    if(sizeOfTile > 1)
                    {
                        PressingTile = true;
                        StartCoroutine(ProcessLongTileEffect());
                    }

                    isTargetTile = false;
                    tileImage.color = rightHitColor;
                    parentTileRow.DecreaseEnabledTileCount();
                    parentTileRow.CheckToIncreasRow(sizeOfTile);
                    playNote = StartCoroutine(PlayNotes());
                }
            }
        }
    }

    #region DATA_SET

    public void SetBaseData(bool bonusTile)
    {
        // Must run after SetNoteData. On a bonus row each tile rolls Random.Range(0, n), with n 2
        // below Tier 2 and 4 otherwise; a 0 (one in two or one in four) makes it a target with the
        // bonus sprite.
        isBonusTile = bonusTile;

        if(isBonusTile)
        {
            bool easyStage = MonoSingleton<SongParser>.Inst.curMusic.Tier < 2;
            int percent = Random.Range(0, easyStage ? 2 : 4);
            if (percent == 0)
            {
                tileImage.sprite = sprBonusTile;
                isTargetTile = true;
            }
        }

        // Only target tiles show the touch area and a visible image; the rest stay transparent but
        // still receive presses.
        if(isTargetTile)
        {
            TouchSpace.SetActive(true);
            TouchSpaceEmpty.SetActive(false);
            tileImage.color = white;
        }
        else
        {
            TouchSpace.SetActive(false);
            TouchSpaceEmpty.SetActive(true);
            tileImage.color = clear;
        }
    }

    // 타일 내 타일의 크기와 이미지, 사운드 설정
    public void SetNoteData(List<Note> listNote, bool targetTile, int size, int tileIndex)
    {
        notes = listNote;     // 타일 안에 들어갈 사운드 리스트
        isTargetTile = targetTile;      // 일반 타일(n) or 타일 사이 + 표시(p)
        sizeOfTile = size;

        // A size-3 tile on a 100-high cell becomes 300 high.
        float tileHeight = height * sizeOfTile;
        GetComponent<RectTransform>().sizeDelta = new Vector2(width, tileHeight);

        if (sizeOfTile > 1)
        {
            tileImage.sprite = MonoSingleton<TileData>.Inst.listLongTile[tileIndex];
            objGradation.SetActive(true);
            objGradation.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width, tileHeight);             // 중앙 세로 그레디언트 세팅
            objGradation.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(1, tileHeight - 175);      // 중앙 세로선 길이 세팅(공식을 모르겠다. -175는 노가다임)


            // 롱 노트 내부 타일 눌렀을 때 반짝이는 포인트 배치
            double checkPoint = currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime -
                                MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * MonoSingleton<SongParser>.Inst.loop;
            // checkPoint is the row start: currentRow times IntervalOfCreatingTime, less the
            // converted song length times the loops finished. Each note's converted time minus
            // checkPoint, divided by the tile's length, gives its fraction along the tile. With
            // size 2, a note one interval in sits at 0.5, halfway along tileHeight - 52. Notes at
            // the start, fraction 0 or less, get no marker.
            for (int i = 0; i < notes.Count; i++)
            {
                float newHeight = (float)(MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[i].Time) - checkPoint) / (sizeOfTile * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime);
                if(newHeight > 0)
                {
                    GameObject soundSpot = SpawnString.Spawn(SpawnStringType.LongTileSoundSpot);
                    soundSpot.transform.SetParent(objGradation.transform.GetChild(1));
                    soundSpot.transform.localPosition = new Vector2(0, (tileHeight - 52) * newHeight);
                    soundSpot.transform.localScale = one;
                    listLongTileSoundSpot.Add(soundSpot);
                }
            }
        }
        else
        {
            tileImage.sprite = MonoSingleton<TileData>.Inst.listSingleTile[tileIndex];
        }
    }


    // 타일 리셋, 모든 타일의 값들을 기본 값으로 되돌린다.
    public void ResetTile(TileRow parent = null, int curRow = 0)
    {
        // Called with no arguments on despawn, which leaves parentTileRow null.
        parentTileRow = parent;
        currentRow = curRow;

        isTargetTile = false;
        // Undoes the hiding done by ProcessTileFail and the enlarged size of a long tile.
        tileImage.enabled = true;
        sizeOfTile = 1;

        objGradation.SetActive(false);
        foreach (Image img in objGradation.GetComponentsInChildren<Image>(true))
            img.color = white;

        objTextEffect.SetActive(false);
        effClickLongTile.SetActive(false);


        if(listLongTileSoundSpot.Count > 0)
        {
            foreach(GameObject go in listLongTileSoundSpot)
            {
                SpawnString.Despawn(go);
            }
        }
        listLongTileSoundSpot.Clear();

        // Stops note playback left over from the previous use.
        if (playNote != null)
        {
            StopCoroutine(playNote);
        }

        GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }
    #endregion

    #region CLICK_TILE

    public void OnPointerDown(PointerEventData ev)
    {
        // Touches are ignored while no game runs. The parameterless overload, which TileRow's
        // start button calls, has no such check.
        if (!MonoSingleton<GameManager>.Inst.isPlaying)
        {
            return;
        }

        OnPointerDown();
    }

    // 타일을 누를 시 작동
    public void OnPointerDown()
    {
        // A bonus target counts on any row. Its effect coroutine runs on GameManager, so it is
        // tied to that object rather than this tile.
        if (isTargetTile && isBonusTile)     // 보너스 타일을 클릭 했을 때 - 보너스 점수 획득
        {
            isTargetTile = false;
            tileImage.color = clear;
            MonoSingleton<GameManager>.Inst.StartCoroutine(PlayEffectBonusTile());
        }
        else if (isTargetTile && MonoSingleton<GameManager>.Inst.IsClearRow(currentRow))      // 맞는 타일을 터치했을 때, 자신이 속한 줄이 clearRow와 같은지(기존 버전의 currentTileRow)
        {
            if(sizeOfTile > 1)
            {
                PressingTile = true;
                StartCoroutine(ProcessLongTileEffect());
            }
            else
            {
                // A single tile scores 1 at once; long tiles score in ProcessLongTileEffect.
                MonoSingleton<GameManager>.Inst.SetCurScore(1);
                MonoSingleton<GameManager>.Inst.SetOrgScore(1);
                StartCoroutine(PlayEffectClickTile());
            }

            isTargetTile = false;
            // The count is lowered before CheckToIncreasRow, which advances the clear row by this
            // tile's size once the row has no targets left.
            parentTileRow.DecreaseEnabledTileCount();
            parentTileRow.CheckToIncreasRow(sizeOfTile);
            playNote = StartCoroutine(PlayNotes());
        }
        else if (!isTargetTile && MonoSingleton<GameManager>.Inst.clearRow <= currentRow && isBonusTile == false)// 틀린 타일 터치
        {
            tileImage.sprite = null;
            tileImage.color = wrongHitColor;

            if(MonoSingleton<GameManager>.Inst.ImgBG.transform.position.y > this.transform.position.y) // 기존 버전에 있던 코드 - 틀린 타일을 클릭했을 때 스테이지 전체가 이동하도록 작성됨.
            {
                // Moves the container by the world gap, converted into this tile's local space,
                // over 0.5 seconds.
                Vector3 gap = MonoSingleton<GameManager>.Inst.ImgBG.transform.position - this.transform.position;
                MonoSingleton<GameManager>.Inst.tileRowContainer.transform.DOLocalMoveY(MonoSingleton<GameManager>.Inst.tileRowContainer.transform.localPosition.y + this.transform.InverseTransformVector(gap).y, 0.5f);
            }
            StartCoroutine(ProcessTileFail(false));
            MonoSingleton<GameManager>.Inst.FailGame();
        }
    }

    public void OnPointerUp(PointerEventData ev)
    {
        OnPointerUp();
    }

    public void OnPointerUp()
    {
        // Releasing a long tile ends the growth loop, which then scores what was held, and stops
        // any notes not yet played.
        if(sizeOfTile > 1)
        {
            PressingTile = false;
            if(playNote != null)
                StopCoroutine(playNote);
        }
    }

    private System.Collections.IEnumerator PlayNotes()
    {
        PressedTime = MonoSingleton<GameManager>.Inst.currentTime;
        playedNoteIndex.Clear();

        while (notes.Count > playedNoteIndex.Count)
        {
            for (int i = 0; i < notes.Count; i++)
            {
                // Each frame, a note plays once its converted time minus the row start is no later
                // than the time held since the press, so a note at the row start plays on the
                // first frame. The coroutine ends when every note has played.
                double checkTime = currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime -
                                    MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * MonoSingleton<SongParser>.Inst.loop;

                if (MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[i].Time) - checkTime <= (MonoSingleton<GameManager>.Inst.currentTime - PressedTime))
                {
                    if (!playedNoteIndex.Contains(i))
                    {
                        SoundSFX.Play(notes[i].Key, false, 0f, null);

                        playedNoteIndex.Add(i);
                    }
                }
            }
            yield return null;
        }
    }

    private System.Collections.IEnumerator ProcessLongTileEffect()
    {
        // The full value, twice the size minus one, goes to SetOrgScore up front; SetCurScore gets
        // only what was held.
        MonoSingleton<GameManager>.Inst.SetOrgScore(sizeOfTile * 2 - 1);

        // These locals hide the fields, and height here is the parent row's height, not the
        // cell's.
        float width = this.GetComponent<RectTransform>().rect.width;
        float height = parentTileRow.GetComponent<RectTransform>().rect.height;

        effClickLongTile.SetActive(true);
        effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        float newHeight = height;
        // The extra 30 lets the effect pass sizeOfTile full rows, so the count can reach
        // sizeOfTile.
        float maxHeight = height * sizeOfTile + 30;

        int score = 0;

        while (PressingTile)
        {
            // Grows by ShowingTimePerTile / IntervalOfCreatingTime per second, capped at
            // maxHeight.
            newHeight += Time.deltaTime * MonoSingleton<GameManager>.Inst.ShowingTimePerTile / MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime;
            newHeight = Mathf.Min(newHeight, maxHeight);

            effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(width, newHeight);
            // With height 100 and size 3, a height of 250 gives a count of 2 and a score of 3. At
            // 300 the count is 3, the effect shows +5 and stops.
            int PressedTileCount = (int)(newHeight / height);
            score = PressedTileCount * 2 - 1;
            if (PressedTileCount == sizeOfTile)
            {
                objTextEffect.SetActive(true);
                objTextEffect.GetComponentInChildren<Text>().text = strPlus + score;
                tileImage.color = rightHitColor;
                effClickLongTile.SetActive(false);

                foreach (Image img in objGradation.GetComponentsInChildren<Image>())
                    img.color = rightHitColor;

                break;
            }

            yield return null;
        }
        // On an early release this is the partial score from the last frame.
        MonoSingleton<GameManager>.Inst.SetCurScore(score);
    }

    public System.Collections.IEnumerator ProcessTileFail(bool tileOn)
    {
        // Blinks five times in 0.2-second steps, two seconds in all. With tileOn false (a wrong
        // press) each round shows then hides the tile, ending hidden. With true (a missed row)
        // each round waits, hides, then shows, ending visible. The gradation follows only for long
        // tiles.
        for (int j = 0; j < 5; j++)
        {
            if (tileOn == true)
                yield return new WaitForSeconds(0.2f);

            tileImage.enabled = tileOn == false;
            if (sizeOfTile > 1)
                objGradation.SetActive(tileOn == false);

            yield return new WaitForSeconds(0.2f);


            tileImage.enabled = tileOn == true;
            if (sizeOfTile > 1)
                objGradation.SetActive(tileOn == true);

            if (tileOn == false)
                yield return new WaitForSeconds(0.2f);
        }
    }

    System.Collections.IEnumerator PlayEffectClickTile()
    {
        // A short delay before the hit colour is applied.
        yield return new WaitForSeconds(0.033f);
        tileImage.color = rightHitColor;
    }

    private System.Collections.IEnumerator PlayEffectBonusTile()
    {
        SoundSFX.Play(SFXIndex.GetBonusJewel, false, 0f, null);

        effBonusTile = SpawnString.Spawn(SpawnStringType.ClickBonusTileEffect);
        effBonusTile.transform.SetParent(MonoSingleton<GameManager>.Inst.canvasScaler.transform);
        effBonusTile.transform.localScale = one;
        effBonusTile.transform.position = this.transform.position;

        yield return new WaitForSeconds(0.433f);
        // After 0.433 seconds the effect flies to the jewel counter and shrinks to half over 0.5
        // seconds. The jewel is saved only once that time has passed, and then the effect goes
        // back to the pool.
        effBonusTile.GetComponent<RectTransform>().DOPivotY(0.5f, 0.5f).SetEase(Ease.InCubic);
        effBonusTile.transform.DOMove(MonoSingleton<GameManager>.Inst.UIJewel.transform.position, 0.5f).SetEase(Ease.InCubic);
        effBonusTile.transform.DOScale(0.5f, 0.5f).SetEase(Ease.InCubic);

        yield return new WaitForSeconds(0.5f);
        MonoSingleton<GameManager>.Inst.SaveJewel(1);
        MonoSingleton<GameManager>.Inst.PlayEffectGetJewel();

        SpawnString.Despawn(effBonusTile);
    }
    #endregion
}
