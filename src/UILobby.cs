/*
 * Slides the music and tile scroll areas vertically together as one panel and snaps them to a
 * raised or lowered position. Start adds BeginDrag, Drag and EndDrag listeners to the EventTrigger
 * on the music ScrollRect, which must already have one. The three drag handlers share the drag
 * start point and the start Y positions captured at BeginDrag. isTopOfMusicPanel records the last
 * snap and decides which way EndDrag may snap. Update opens the quit popup on Escape and sends a
 * funnel event on touches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UILobby : MonoBehaviour
{
    [Header("UI")]
    public ScrollRect scrollRectMusic;
    public ScrollRect scrollRectTile;
    public GameObject objTileContent;
    public GameObject objSelectFrame;
    public GameObject objSelectedTile;

    [Header("Other")]
    private bool isTopOfMusicPanel = false;
    private Vector2 startPoint;
    private float startPointScrollMusic;
    private float startPointScrollTile;
    private Vector3 lastPosScrollRectMusic;
    private Vector3 lastPosScrollRectTile;
    private float durationOfMove = 0.5f;
    /// <summary>
    /// Local Y limits: the music range spans 270 units and the tile range 290, and each panel is
    /// clamped separately.
    /// </summary>
    private float musicMaxYPos = -100f;
    private float musicMinYPos = -370f;
    private float tileMaxYPos = 610f;
    private float tileMinYPos = 320f;

    #region Mono

    private void Start()
    {
        // Control panels
        EventTrigger trigger = scrollRectMusic.GetComponent<EventTrigger>();
        EventTrigger.Entry entryBeginDrag = new EventTrigger.Entry();
        entryBeginDrag.eventID = EventTriggerType.BeginDrag;
        entryBeginDrag.callback.AddListener((data) => { OnBeginDragPanel((PointerEventData)data); });
        trigger.triggers.Add(entryBeginDrag);

        EventTrigger.Entry entryDrag = new EventTrigger.Entry();
        entryDrag.eventID = EventTriggerType.Drag;
        entryDrag.callback.AddListener((data) => { OnDragPanel((PointerEventData)data); });
        trigger.triggers.Add(entryDrag);

        EventTrigger.Entry entryEndDrag = new EventTrigger.Entry();
        entryEndDrag.eventID = EventTriggerType.EndDrag;
        entryEndDrag.callback.AddListener((data) => { OnEndDragPanel((PointerEventData)data); });
        trigger.triggers.Add(entryEndDrag);

        // The music list starts non-scrollable so that dragging moves the panels instead of the
        // list content.
        scrollRectMusic.enabled = false;

        objTileContent.SetActive(true);
        objSelectFrame.SetActive(true);
        objSelectedTile.SetActive(false);

        // Capturing the start positions lets SetPositionScrollRects restore something even if
        // SavePositionScrollRects was never called.
        lastPosScrollRectMusic = scrollRectMusic.transform.localPosition;
        lastPosScrollRectTile = scrollRectTile.transform.localPosition;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupQuitGame, QuitGame, null);
        }

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // This runs on every frame where the first finger's touch begins, so it fires for
                // each tap, not just the first.
                MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(2);
            }
        }
    }

    #endregion

    private void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Pairs with SetPositionScrollRects, which writes these saved local positions back.
    /// </summary>
    public void SavePositionScrollRects()
    {
        lastPosScrollRectMusic = scrollRectMusic.transform.localPosition;
        lastPosScrollRectTile = scrollRectTile.transform.localPosition;
    }

    public void SetPositionScrollRects()
    {
        scrollRectMusic.transform.localPosition = lastPosScrollRectMusic;
        scrollRectTile.transform.localPosition = lastPosScrollRectTile;
    }

    #region Move Panels

    public void OnBeginDragPanel(PointerEventData data)
    {
        startPoint = data.position;
        startPointScrollMusic = scrollRectMusic.transform.localPosition.y;
        startPointScrollTile = scrollRectTile.transform.localPosition.y;
    }

    public void OnDragPanel(PointerEventData data)
    {
        // The screen-pixel offset from the drag start is applied directly as local units. For
        // example, dragging up 100 moves music from -370 to -270 and tile from 320 to 420.
        float delty = data.position.y - startPoint.y;

        // Panels move only while the music list is at its top, so a scrolled-down list scrolls its
        // content instead.
        if (scrollRectMusic.normalizedPosition.y >= 1f)
        {
            scrollRectMusic.transform.localPosition = new Vector3(0f, Mathf.Clamp(startPointScrollMusic + delty, musicMinYPos, musicMaxYPos), 0f);
            scrollRectTile.transform.localPosition = new Vector3(0f, Mathf.Clamp(startPointScrollTile + delty, tileMinYPos, tileMaxYPos), 0f);
        }
    }

    public void OnEndDragPanel(PointerEventData data)
    {
        // The midpoint between the limits is (-370 + -100) / 2 = -235.
        float tempYPos = (musicMinYPos + musicMaxYPos) * 0.5f;
        // Raise the panels if they are lowered and either the last frame moved up by at least 20
        // pixels or the music panel passed the midpoint.
        if (!isTopOfMusicPanel && (data.delta.y >= 20f || scrollRectMusic.transform.localPosition.y >= tempYPos))
        {
            ScrollUpOrDownRects(false);
        }
        else if (isTopOfMusicPanel && ((data.delta.y < -20f && scrollRectMusic.normalizedPosition.y >= 1f) || scrollRectMusic.transform.localPosition.y < tempYPos))
        {
            // Lower the panels if they are raised and either there was a downward flick with the
            // list at its top, or the music panel sits below the midpoint.
            ScrollUpOrDownRects(true);
            // Resetting the list to its top lets the next drag move the panels again.
            scrollRectMusic.normalizedPosition = new Vector2(0f, 1f);
        }
    }

    /// <summary>
    /// A true value sends both panels to their minimum Y, which is the lowered state. A false value
    /// sends them to their maximum Y.
    /// </summary>
    public void ScrollUpOrDownRects(bool isDown)
    {
        if (isDown)
        {
            scrollRectMusic.transform.DOLocalMoveY(musicMinYPos, durationOfMove);
            scrollRectTile.transform.DOLocalMoveY(tileMinYPos, durationOfMove);
        }
        else
        {
            scrollRectMusic.transform.DOLocalMoveY(musicMaxYPos, durationOfMove);
            scrollRectTile.transform.DOLocalMoveY(tileMaxYPos, durationOfMove);
        }

        // The state flags and visibility switch at once. They do not wait for the tweens to
        // finish.
        isTopOfMusicPanel = !isDown;
        scrollRectMusic.enabled = !isDown;
        objTileContent.SetActive(isDown);
        objSelectFrame.SetActive(isDown);
        objSelectedTile.SetActive(!isDown);
    }

    #endregion
}
