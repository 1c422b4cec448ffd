/*
 * Runs one play session of a falling-tile rhythm game. Start resets state and builds the first
 * screen of tile rows from SongParser chords. GameLoop then spawns one row per note interval and
 * scrolls the container down one row height per interval. IncreaseClearRow raises tier and BPM at
 * SongParser's upgrade points; reaching the song end with loop equal to 1 inserts ProcessBonusTime
 * before switching to rush BPM. currentTime, createdNoteRow and lastTileGeneratedPosition must
 * stay in step, so every BPM change also rescales currentTime, and FailGame ends in either a
 * continue offer or results and the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoSingleton<GameManager>
{
	/// <summary>
	/// Height in local units of one tile row; rows are stacked this far apart and the container
	/// scrolls this far per note interval.
	/// </summary>
	public readonly float ShowingTimePerTile = 285;
	/// <summary>
	/// Seconds between row spawns, always recomputed from GetDurationOfSingleNote(curBPM) when
	/// curBPM changes.
	/// </summary>
	public float IntervalOfCreatingTime;
	public float curBPM;
	/// <summary>
	/// Song clock in seconds; a new row is due once it passes IntervalOfCreatingTime *
	/// createdNoteRow.
	/// </summary>
	public float currentTime;
	public Transform tileRowContainer;
	public TileRow tileRowPrefab;
	/// <summary>
	/// Local y of the newest row; ResetData replaces this start value with canvas height plus two
	/// row heights.
	/// </summary>
	private float lastTileGeneratedPosition = 1200;
	private List<Chord> ChordsOfCurrentRow;
	/// <summary>
	/// Count of rows spawned so far, also the row index passed to SongParser.GetChords for the next
	/// row.
	/// </summary>
	private int createdNoteRow;
	/// <summary>
	/// Index of the next row the player must clear; IsClearRow and the continue and pause lookups
	/// compare rows against it.
	/// </summary>
	public int clearRow;
	private Coroutine gameLoop;
	/// <summary>
	/// Handle of the running tier effect, kept so bonus time can stop it.
	/// </summary>
	private Coroutine upgradeTier;

	public int tier = -1;       //한 곡에서 도달한 티어 (서브티어 제외)
	private int subTier = -1;   //서브티어 (3개 반복)

	public CanvasScaler canvasScaler;
	public Sprite[] arraySpriteBG;
	public Image ImgBG;
	public GameObject UITier;
	public GameObject[] ObjTierStar = new GameObject[3];
	public GameObject[] ObjTierCrown = new GameObject[3];
	public Text textScore;
	public Text textDesc;
	public GameObject UIJewel;
	public GameObject EffDecreaseJewel;
	public GameObject EffStarOn;
	public GameObject EffCrownOn;
	private Vector3 zero = Vector3.zero;
	private Vector3 one = Vector3.one;
	public bool isPlaying { get; private set; }
	public bool isBonusPlaying { get; private set; }
	public int retryCount { get; private set; } //게임오버 시 이어서 하기 횟수

	public int savedJewel { get; private set; }       //저장한 다이아(현재 스테이지에서)
	public int bonusJewel { get; private set; }        //이번 곡에서 획득한 다이아
	public int curScore { get; private set; }
	public int orgScore { get; private set; }

	private void Start()
	{
		ResetData();

		// Pre-increments the song's play count and persists it through SongData before the
		// analytics events are sent.
		SongData.Inst.SetPlayCount(MonoSingleton<SongParser>.Inst.curMusic.index, ++MonoSingleton<SongParser>.Inst.curMusic.playCount);
		MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount++;
		AppEventManager.m_TempBox.sessionGamePlayCount++;	// Session Counter
		MonoSingleton<AppEventManager>.Inst.SendAppEventGameStarted(MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index + 1);
		MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(9);	// music selected

		int rowsShowingOnScreen = 6;
		// With six rows built, createdNoteRow ends at 6, so currentTime starts exactly at the
		// spawn threshold and GameLoop spawns row 6 on its first frame.
		currentTime = IntervalOfCreatingTime * rowsShowingOnScreen;
		// Row -1 is an empty starter row and rows 0 to 5 take chords, so seven rows are placed,
		// each ShowingTimePerTile above the previous one.
		for (int row = -1; row < rowsShowingOnScreen; row++)
		{
			lastTileGeneratedPosition += ShowingTimePerTile;
			if (row == -1)
			{
				// 첫 Row는 빈 row로 생성해준다.
				GameObject tileRow = SpawnString.Spawn(SpawnStringType.TileRow);
				tileRow.transform.SetParent(tileRowContainer);
				tileRow.transform.localPosition = zero;
				tileRow.transform.localScale = one;

				TileRow tile = tileRow.GetComponent<TileRow>();
				tile.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
				// Each new row goes first in sibling order, so it is drawn beneath rows already in
				// the container.
				tile.transform.SetAsFirstSibling();
				tile.SetData(null, row, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
			}
			else
			{
				ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
				GameObject tileRow = SpawnString.Spawn(SpawnStringType.TileRow);
				tileRow.transform.SetParent(tileRowContainer);
				tileRow.transform.localPosition = zero;
				tileRow.transform.localScale = one;

				TileRow tile = tileRow.GetComponent<TileRow>();
				tile.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
				tile.transform.SetAsFirstSibling();
				tile.SetData(ChordsOfCurrentRow, createdNoteRow, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
				createdNoteRow++;
			}
		}
		// Offsets the container by six row heights, -1710 units, matching the six intervals
		// already counted in currentTime.
		tileRowContainer.transform.localPosition = new Vector3(0, -ShowingTimePerTile * rowsShowingOnScreen, 0);

		if (!PlayerPrefsX.GetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN))
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupTutorial);
	}

	private IEnumerator GameLoop()
	{
		while (true)
		{
			currentTime += Time.deltaTime;
			// At most one row spawns per frame; after a long frame, later frames catch up one row
			// each.
			if (currentTime > IntervalOfCreatingTime * createdNoteRow)
			{
				//곡이 끝났으면 보너스타임 실행 후 초기화
				if(MonoSingleton<SongParser>.Inst.IsEndOfSong(createdNoteRow) && MonoSingleton<SongParser>.Inst.loop == 1)
				{
					isBonusPlaying = true;
					// GameLoop waits here until bonus time ends; then the song continues at
					// rushBPM, and currentTime is realigned to the new interval so the spawn
					// threshold does not jump.
					yield return StartCoroutine(ProcessBonusTime());
					isBonusPlaying = false;
					curBPM = MonoSingleton<SongParser>.Inst.rushBPM;
					IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
					currentTime = IntervalOfCreatingTime * createdNoteRow;
				}

				ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
				lastTileGeneratedPosition += ShowingTimePerTile;
				GameObject Obj = SpawnString.Spawn(SpawnStringType.TileRow);
				Obj.transform.SetParent(tileRowContainer);
				Obj.transform.localPosition = zero;
				Obj.transform.localScale = one;

				TileRow tileRow = Obj.GetComponent<TileRow>();
				tileRow.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
				tileRow.transform.SetAsFirstSibling();
				tileRow.SetData(ChordsOfCurrentRow, createdNoteRow, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

				createdNoteRow++;
			}

			// 타일 내려가는 코드는 여기
			tileRowContainer.transform.localPosition -= new Vector3(0, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0);

			yield return null;
		}
	}

	private IEnumerator EffectUpgradeTier()
	{
		UITier.SetActive(true);
		textScore.gameObject.SetActive(false);
		UIJewel.SetActive(true);
		PlayEffectGetJewel();

		// Tiers 0 to 2 light the star at index tier and fade in the matching background if one
		// exists; tiers 3 to 5 hide all stars and light crown tier % 3, so tier 4 lights crown 1.
		if(tier < 3)
		{
			if (arraySpriteBG.Length > tier)
				StartCoroutine(ProcessFadeBG(tier));

			ObjTierStar[tier].SetActive(true);

			GameObject eff = Instantiate(EffStarOn, ObjTierStar[tier].transform);
			eff.transform.localPosition = Vector3.zero;
			// Destroyed after a second even when bonus time stops this coroutine before then.
			Destroy(eff, 1f);
			yield return new WaitForSeconds(1f);
		}
		else if(tier < 6)
		{
			foreach(var tierStar in ObjTierStar)
			{
				tierStar.SetActive(false);
			}

			ObjTierCrown[tier % 3].SetActive(true);

			GameObject eff = Instantiate(EffCrownOn, ObjTierCrown[tier % 3].transform);
			eff.transform.localPosition = Vector3.zero;
			// Destroyed after a second even when bonus time stops this coroutine before then.
			Destroy(eff, 1f);
			yield return new WaitForSeconds(1f);
		}
		// The tier UI stays up for three seconds in total before the score text returns.
		yield return new WaitForSeconds(2f);
		
		UITier.SetActive(false);
		textScore.gameObject.SetActive(true);
		UIJewel.SetActive(false);
	}

	//곡이 끝났을 때 보너사라운드 플레이
	private IEnumerator ProcessBonusTime()
	{
	
		SoundSFX.Play(SFXIndex.BonusTimeStart);
		
		// Stopping the tier effect keeps its last step from re-showing the score text and hiding
		// the jewel UI during bonus time.
		if (upgradeTier != null)
			StopCoroutine(upgradeTier);

		StartCoroutine(ProcessShowingTextDesc("Bonus Time"));
		UIJewel.SetActive(true);
		UITier.SetActive(false);

		// Snapshot of the scroll state; bonus rows advance the same counters, and these values are
		// restored afterwards.
		float prevCurrentTime = currentTime;
		float prevLastTileGeneratedPosition = lastTileGeneratedPosition;
		int prevCreatedNotedRows = createdNoteRow;
		Vector3 prevPosition = tileRowContainer.transform.localPosition;

		int BonusRowCount = 0;
		int WaitDestroying = 0;
		// Ten bonus rows are spawned, then thirteen more intervals pass with no spawning, so the
		// last bonus rows can scroll on before cleanup.
		while (WaitDestroying < 13)
		{
			currentTime += Time.deltaTime;
			if (currentTime > IntervalOfCreatingTime * createdNoteRow)
			{
				if (BonusRowCount < 10)
				{
					BonusRowCount++;
					lastTileGeneratedPosition += ShowingTimePerTile;
					createdNoteRow++;

					GameObject Obj = SpawnString.Spawn(SpawnStringType.TileRow);
					Obj.transform.SetParent(tileRowContainer);
					Obj.transform.localPosition = zero;
					Obj.transform.localScale = one;

					TileRow tileRow = Obj.GetComponent<TileRow>();
					tileRow.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
					tileRow.transform.SetAsFirstSibling();
					// Bonus rows get null chords and true as the third argument, unlike song rows.
					tileRow.SetData(null, createdNoteRow, true, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
				}
				else
				{
					WaitDestroying++;
					lastTileGeneratedPosition += ShowingTimePerTile;
					createdNoteRow++;
				}
			}

			// 타일 내려가는 코드는 여기
			tileRowContainer.transform.localPosition -= new Vector3(0, Time.deltaTime * ShowingTimePerTile / IntervalOfCreatingTime, 0);
			
			yield return null;
		}

		// GetComponentInChildren<Transform>() returns the container's own Transform, so this
		// iterates its direct children and destroys every row, song rows included.
		foreach (Transform item in tileRowContainer.GetComponentInChildren<Transform>())
		{
			Destroy(item.gameObject);
		}

		// Restoring the snapshot makes the song resume at the row where bonus time began.
		currentTime = prevCurrentTime;
		lastTileGeneratedPosition = prevLastTileGeneratedPosition;
		createdNoteRow = prevCreatedNotedRows;
		tileRowContainer.transform.localPosition = prevPosition;

		StartCoroutine(ProcessShowingTextDesc("Endless tiles..."));
		UIJewel.SetActive(false);
	}

	/// <summary>
	/// Swaps the score for a message for three seconds.
	/// </summary>
	private IEnumerator ProcessShowingTextDesc(string desc)
	{
		textScore.gameObject.SetActive(false);
		textDesc.gameObject.SetActive(true);
		textDesc.text = desc;
		yield return new WaitForSeconds(3f);
		textScore.gameObject.SetActive(true);
		textDesc.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets clock, BPM, layout, tier UI, score and rows, then SongParser; within this class only
	/// Start calls it.
	/// </summary>
	private void ResetData()
	{
		currentTime = 0;
		createdNoteRow = 0;

		curBPM = MonoSingleton<SongParser>.Inst.bpm;
		IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
		// Places rows above the canvas top: with a 1920-high canvas this is 2490, and Start then
		// puts the empty row -1 at 2775.
		lastTileGeneratedPosition = GetCanvasScaleHeight() + ShowingTimePerTile * 2;
		tileRowContainer.transform.localPosition = Vector3.zero;

		tier = -1;
		UITier.SetActive(false);
		UIJewel.SetActive(false);
		textScore.gameObject.SetActive(true);
		textDesc.gameObject.SetActive(false);

		curScore = 0;
		// curScore is zeroed first because SetCurScore adds; this zero call only refreshes the
		// text and plays the pulse.
		SetCurScore(0);
		clearRow = 0;

		foreach (Transform item in tileRowContainer.GetComponentInChildren<Transform>())
		{
			Destroy(item.gameObject);
		}

		// Runs three times, matching the three stars and three crowns.
		for (int i = 0; i < 3; i++)
		{
			ObjTierStar[i].SetActive(false);
			ObjTierCrown[i].SetActive(false);
		}

		MonoSingleton<SongParser>.Inst.ResetData();
	}

	public void OnPressButtonStart()
	{
		// The handle lets PauseGame and ProcessGameFail stop the scrolling loop.
		gameLoop = StartCoroutine(GameLoop());
		isPlaying = true;
	}

	public float GetDurationOfSingleNote(float bpm)
	{
		// Scales the base note length by 120 / bpm: at 120 BPM it returns singleKeyDuration
		// unchanged, at 240 BPM half of it.
		return MonoSingleton<SongParser>.Inst.singleKeyDuration / (bpm / 120);
	}

	public double ChangeIntervalForCurBPM(double time)
	{
		// Converts a time measured in base note lengths to the current BPM: with curBPM 240, a
		// time of 2 * singleKeyDuration becomes singleKeyDuration.
		return time / MonoSingleton<SongParser>.Inst.singleKeyDuration * GetDurationOfSingleNote(curBPM);
	}

	/// <summary>
	/// Adds value to the score rather than setting it, then pulses the text to 1.2 scale and back
	/// over 0.2 s.
	/// </summary>
	public void SetCurScore(int value)
	{
		curScore += value;
		textScore.text = curScore.ToString();

		// DoTween Animation
		var s = DOTween.Sequence();
		s.Append(textScore.transform.DOScale(1.2f, 0.1f));
		s.Append(textScore.transform.DOScale(1, 0.1f));
		s.Play();
	}
	public void SetOrgScore(int value)
	{
		orgScore += value;
	}

	public bool IsClearRow(int row)
	{
		return clearRow == row;
	}

	public void IncreaseClearRow(int value)
	{
		// The check uses clearRow before value is added. subTier counts upgrade points, and tier
		// rises on each except subTier 4, 6 and 7, so subTiers 0, 1, 2, 3, 5 and 8 give tiers 0 to
		// 5; only those award jewels and play the effect.
		if (MonoSingleton<SongParser>.Inst.GetUpgradePointOfTier(clearRow))
		{
			subTier++;

			if (subTier != 4 && subTier != 6 && subTier != 7)
			{
				tier++;

				if (tier < 6)
				{
					SaveJewel(GetJewelCountAboutTier(tier));
					upgradeTier = StartCoroutine(EffectUpgradeTier());      //subtier에서는 얼리 출력 X, 현재 티어가 정해진 경우에만
				}
			}

			// The first three steps add bpmIncrementPerLoop each to bpm; from subTier 3 the speed
			// is rushBPM plus one rushBPMIncrementPerLoop per step, so subTier 3 gives rushBPM
			// plus one increment.
			if(subTier < 3)
				curBPM = MonoSingleton<SongParser>.Inst.bpm + (subTier + 1) * MonoSingleton<SongParser>.Inst.bpmIncrementPerLoop;
			else
				curBPM = MonoSingleton<SongParser>.Inst.rushBPM + (subTier - 2) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop;

			IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
			// Without this, a shorter interval would drop the threshold below currentTime and
			// release a row every frame until caught up.
			currentTime = IntervalOfCreatingTime * createdNoteRow;    //유니티 점프방지
		}
		clearRow += value;
	}

	public void FailGame()
	{
		StartCoroutine(ProcessGameFail());
	}

	//다시하기 or 점수판 출력
	private IEnumerator ProcessGameFail()
	{

		SoundSFX.Play("C1");

		//게임오버되었기 때문에 화면 스크롤의 코루틴 해제(화면 멈춤)
		if (gameLoop != null)
		{
			StopCoroutine(gameLoop);
			isPlaying = false;
		}
		yield return new WaitForSeconds(2f);

		//이어서 하기는 3회까지, 티어에 도달한 경우에 한해서 나오도록 하기
		if (retryCount < 3 && tier > -1)
		{
			MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupContinueGame, RestartGame);
		}
		else
		{
			//3티어 이상에서 곡 최고 기록 갱신시 보석 10개 획득
			if(curScore > MonoSingleton<SongParser>.Inst.curMusic.HighestScore && tier >= 2)
				SaveJewel(10);

			UIPopupGameResult popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult;
			// The result popup receives BPM truncated to int, and the lobby load is requested
			// right after.
			popup.SetData(tier, curScore, savedJewel, (int)curBPM, retryCount);

			MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
		}
	}

	private void RestartGame()
	{
		// Puts the start button on the row whose currentRow equals clearRow, searching the
		// container's direct children.
		retryCount++;			//다이아몬드가 현재 게임에서 사용되기 때문에 다시 하기의 횟수는 도합 3회 보장

		TileRow curTile = null;
		foreach(Transform row in tileRowContainer)
		{
			if(row.GetComponent<TileRow>().currentRow == clearRow)
			{
				curTile = row.GetComponent<TileRow>();
				break;
			}
		}
		curTile.SetStartButton();
	}

	public void PauseGame()
	{
		// Pausing is ignored during bonus time.
		if (isBonusPlaying)
			return;

		if (gameLoop != null)
		{
			StopCoroutine(gameLoop);
			isPlaying = false;
		}

		TileRow curTile = null;
		foreach (Transform row in tileRowContainer)
		{
			if (row.GetComponent<TileRow>().currentRow == clearRow)
			{
				curTile = row.GetComponent<TileRow>();
				break;
			}
		}

		curTile.SetStartButton();
	}

	public float GetCanvasScaleWidth()
	{
		return canvasScaler.GetComponent<RectTransform>().rect.width;
	}

	public float GetCanvasScaleHeight()
	{
		return canvasScaler.GetComponent<RectTransform>().rect.height;
	}

	private IEnumerator ProcessFadeBG(int tier)
	{
		// Crossfades to arraySpriteBG[tier] over one second: the base image fades to half alpha
		// while a child copy with the new sprite fades from half to full, then the base takes the
		// sprite at full white and the copy is destroyed.
		float duration = 1f;
		
		ImgBG.DOFade(0.5f, duration);

		GameObject obj = Instantiate(ImgBG.gameObject, ImgBG.transform);
		Image img = obj.GetComponent<Image>();
		img.sprite = arraySpriteBG[tier];
		img.color = new Color(1, 1, 1, 0.5f);
		img.DOFade(1f, duration);

		yield return new WaitForSeconds(duration);

		ImgBG.sprite = arraySpriteBG[tier];
		ImgBG.color = Color.white;
		Destroy(obj);
	}

	public void SaveJewel(int incJewel)
	{
		savedJewel += incJewel;
	}

	private int GetJewelCountAboutTier(int tier)
	{
		// Jewels per tier reached: 3, 4, 5, 7, 8 and 10 for tiers 0 to 5, 37 in all; any other
		// tier gives 0.
		if (tier == 0) return 3;
		if (tier == 1) return 4;
		if (tier == 2) return 5;
		if (tier == 3) return 7;
		if (tier == 4) return 8;
		if (tier == 5) return 10;

		return 0;
	}

	public IEnumerator PlayEffectDecreaseJewel()
	{
		// Shows the jewel-loss effect on the canvas for 1.85 s, then destroys it; it only runs
		// when started as a coroutine.
		GameObject eff = Instantiate(EffDecreaseJewel, canvasScaler.transform);
		yield return new WaitForSeconds(1.85f);
		Destroy(eff);
	}

	public void PlayEffectGetJewel()
	{
		// Shows savedJewel in the jewel UI, then pulses it to 1.5 scale and back with cubic
		// easing.
		UIJewel.GetComponentInChildren<Text>().text = savedJewel.ToString();

		// DoTween Animation
		var s = DOTween.Sequence();
		s.Append(UIJewel.transform.DOScale(1.5f, 0.1f));
		s.Append(UIJewel.transform.DOScale(1, 0.1f));
		s.SetEase(Ease.InCubic);
		s.Play();
	}

}
