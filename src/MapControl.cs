/*
 * Runs a one-stroke path puzzle. GenerateMap reads a level's JSON from Resources, lays out pooled
 * UnitMap cells and records their solution order. Pointer events and cell calls all go through
 * SetFillState, which grows or trims the drawn path held in units. When the pointer lifts with
 * every cell in the path, DelayGameEnd plays the win sequence and SetNextMap advances and saves
 * progress. DisplaySolo replays the stored solution through the same SetFillState route, and
 * GenerateMap calls Reset itself before building a map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using DG.Tweening;
using System.IO;

/// <summary>
/// One cell of a map file. state doubles as the cell's place in the solution path: 1 marks the
/// start cell, and GenerateMap stores each cell at orderunits[state - 1], so states must run from 1
/// to the cell count with no gaps or repeats.
/// </summary>
[Serializable]
public class UnitJson
{
	public UnitJson(int _row, int _col,int _wid,int _hei,string _name,int _state)
	{
		n_row = _row;
		n_col = _col;
		width = _wid;
		height = _hei;
		state = _state;
		specialName = _name;
	}
	public int n_row;
	public int n_col;
	public int width;
	public int height;
	public int state;
	public string specialName;
}
/// <summary>
/// row and col give the grid size, and col also picks the cell width in GenerateMap.
/// </summary>
[Serializable]
public class MapJson
{
	public int id;
	public string mapid;
	public int col;
	public int row;
	public List<UnitJson> jsons = new List<UnitJson>();
}

public class MapControl : MonoSingleton<MapControl>
{
	//数值

	private int maxLevel = 7;
	public int MaxLevel
	{
		get { return maxLevel; }
	}
	public string MapPath = "MapJson/";
	public List<UnitMap> units = new List<UnitMap>();

	//Unity生命周期
	public ParticleSystem particleSystem;
	public CanvasGroup cg;
	/// <summary>
	/// The pool has to exist before GenerateMap runs, because its Reset returns pooled cells. Saved
	/// progress defaults to level 1, stage 1.
	/// </summary>
	private void Start()
	{
		objectPool = new ObjectPool(prefab, 9, parent, ObjectPool.PoolBehaviour.GameObject);

		SimpleSingleton<GlobalManager>.Instance.level = PlayerPrefs.GetInt("level", 1);
		SimpleSingleton<GlobalManager>.Instance.idxinLevel = PlayerPrefs.GetInt("idxinLevel", 1);
		Debug.Log(SimpleSingleton<GlobalManager>.Instance.level);
		Debug.Log(SimpleSingleton<GlobalManager>.Instance.idxinLevel);

		GenerateMap(SimpleSingleton<GlobalManager>.Instance.level,SimpleSingleton<GlobalManager>.Instance.idxinLevel);
	}
	private void Update()
	{
		// Keys A, B and C each capture a fixed screen rect to a PNG.
		if (Input.GetKeyDown(KeyCode.A))
		{
			StartCoroutine(CaputareScreen(new Rect(104, 384, 512, 512)));
		}
		if (Input.GetKeyDown(KeyCode.B))
		{
			StartCoroutine(CaputareScreen(new Rect(0, 0, 720, 1280)));
		}
		if (Input.GetKeyDown(KeyCode.C))
		{
			StartCoroutine(CaputareScreen(new Rect(0, 0, 1024, 500)));
		}
    }

	private IEnumerator CaputareScreen(Rect rect)
	{
		// ReadPixels has to run after the frame is rendered, hence the wait. The rect is read into
		// the texture at 0,0, and every capture overwrites 1.png under Application.dataPath.
		yield return new WaitForEndOfFrame();

		int width = (int)rect.width;
		int height = (int)rect.height;

		Texture2D tx = new Texture2D(width, height);
		tx.ReadPixels(rect, 0, 0);
		tx.Apply();

		byte[] fileData = tx.EncodeToPNG();
		Destroy(tx);

		//先将数据保存到文件中
		File.WriteAllBytes(Application.dataPath + "/1.png", fileData);
	}
	/// <summary>
	/// Clears every cell's state and restores the board transform that DelayGameEnd moves and
	/// scales. It then returns the cells to the pool and parks the next button at y -1800, below
	/// where DelayGameEnd slides it up to -1400.
	/// </summary>
	public void Reset()
	{
		for(int i=0;i< units.Count; i++)
		{
			units[i].Reset();
		}
		parent.parent.localPosition = Vector3.zero;
		parent.parent.localScale = Vector3.one;
		objectPool.ReturnAllObjectsToPool();
		NextBtn.localPosition = new Vector3(0, -1800, 0);
		units.Clear();
		solo = false;
		mapping = false;
	}

	public TextAsset ta;

    #region Map生成
    public UnityEngine.UI.Text levelName;
	public Text levelText;
    public int curLevel;
    public int curIdxInLevel;
    public bool autoPlay = false;
    public bool GameEnd = false;
    public bool mapping = false;

	public GameObject prefab;
	public ObjectPool objectPool;

	public Transform parent;
	public Transform NextBtn;
	public GameObject EndEff;

	public Transform highParent;
    public Transform lineParent;
	public Transform specialParent;

    //中间变量

    public void GenerateMap(int _level, int _idxinlevel)
	{
        Reset();
		curLevel = _level;
		curIdxInLevel = _idxinlevel;
		string levelstr = SimpleSingleton<GlobalManager>.Instance.levelNames[curLevel-1];
		levelName.text = levelstr;
		levelText.text = curLevel + " - " + curIdxInLevel;
		// Map files are Resources TextAssets named MapJson/level_stage, for example MapJson/3_12.
		ta = Resources.Load(MapPath + curLevel + "_" + curIdxInLevel, typeof(TextAsset)) as TextAsset;
        mj = JsonUtility.FromJson<MapJson>(ta.text);
		orderunits = new UnitMap[mj.jsons.Count];
		// Cell width shrinks as the column count grows: 220 up to 3 columns, 200 for 4, 170 for 5,
		// 140 for 6 and 124 for 7 or more.
		int basew = 220;
		if(mj.col == 4)
		{
			basew = 200;
		}
		else if(mj.col == 5)
		{
			basew = 170;
        }
		else if (mj.col == 6)
		{
			basew = 140;
        }
		else if (mj.col >= 7)
		{
			basew = 124;
        }
		foreach (UnitJson uj in mj.jsons)
		{
			UnitMap um = objectPool.GetObject<UnitMap>();
			um.SetData(uj,mj.row,mj.col, mj.jsons.Count, basew);
            orderunits[uj.state - 1] = um;
		}
		// Reset leaves mapping false, so input stays off until DelayGameStart finishes 0.8 s
		// later.
		StartCoroutine("DelayGameStart");
	}
	//中间变量
	MapJson mj;
	private IEnumerator DelayGameStart()
	{
		yield return new WaitForSeconds(0.8f);
		GameEnd = false;
        mapping = true;
		SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
	}
	#endregion


    #region 展示完整图形
    //数值
    public bool solo = false;
    /// <summary>
    /// Cells in solution order, filled by GenerateMap from each cell's state.
    /// </summary>
    private UnitMap[] orderunits;
    //开始
    public bool DisplaySolo()
	{
		// Returns false without starting when a replay is already running or the level is
		// finished.
		if (solo || GameEnd)
		{
			return false;
		}
		StartCoroutine("Solo");
		return true;
	}
	/// <summary>
	/// Solo passes auto = true so its calls get through while solo blocks player input. Its first
	/// step touches the start cell; if the player has already drawn a path, that cell is in units,
	/// so the path is trimmed back to it. The replay then adds the remaining cells every 0.15 s,
	/// and the final End finds every cell in units and wins.
	/// </summary>
	IEnumerator Solo()
	{
		solo = true;
		yield return null;
		for (int i = 0; i < orderunits.Length; i++)
		{
			SetFillState(FillState.Move, orderunits[i],true);
			yield return new WaitForSeconds(0.15f);
		}

		yield return new WaitForSeconds(0.5f);
		SetFillState(FillState.End, null,true);
	}
	#endregion
	#region 游戏流程模块
    //操作函数
	public FillState fstate;
	/// <summary>
	/// Checks run in this order: a finished level ignores everything, a running replay ignores
	/// player calls, and a repeated Begin is ignored.
	/// </summary>
	public void SetFillState(FillState _state, UnitMap _um,bool _auto = false)
	{
		if (GameEnd)
		{
			return;
		}
		if (!_auto && solo)
		{
			return;
		}
		if(fstate == _state && _state == FillState.Begin)
		{
			return;
		}

		fstate = _state;
		if (fstate == FillState.End)
		{
			// The level counts as solved only when the path holds every cell of the map; fstate
			// returns to Null whether or not it is solved.
			if (mj.jsons.Count== units.Count)
			{
				StartCoroutine("DelayGameEnd");
			}
			fstate = FillState.Null;
			return;
		}
		// Touching a cell already in the path trims the path back to that cell; touching any other
		// cell tries to extend it.
		if (fstate != FillState.Null && _um != null)
		{
			if (units.Contains(_um))
			{
				RemoveFromUnits(_um);
			}
			else
			{
				AddToUnits(_um);
			}
		}
	}

	public void AddToUnits(UnitMap _um)
	{
		bool vaild = false;
		UnitMap ulast = null;
		int distcol = 0;
		int distrow = 0;
		// A cell can join only if it is the start cell or sits one step up, down, left or right of
		// the path's last cell. For example, with the last cell at row 2 col 3, row 2 col 4 gives
		// distcol 1 and distrow 0 and is accepted, while row 3 col 4 is diagonal and rejected.
		// With an empty path, only the start cell can join.
		if (_um.unitJson.state == 1)
		{
			vaild = true;
		}
		else if (units.Count > 0)
		{
			ulast = units[units.Count - 1];
			distcol = _um.unitJson.n_col - ulast.unitJson.n_col;
			distrow = _um.unitJson.n_row - ulast.unitJson.n_row;
			if ((distcol == 0 && Mathf.Abs(distrow) == 1) || (distrow == 0 && Mathf.Abs(distcol) == 1))
			{
				vaild = true;
			}
		}
		if (vaild)
		{
			units.Add(_um);
			//移动
			if (distcol != 0)
			{
				// The start cell has no previous cell, so both distances stay 0 and no connector
				// is drawn. For a horizontal step, both connector pieces take the gap between the
				// two cells' right edges as their width: one sits midway between the edge points,
				// the other midway between the cell centres. Vertical steps use the top edges and
				// a 90 degree rotation.
				Vector3 newpos = (distcol > 0) ? (_um.right + ulast.right) : (ulast.left + _um.left);
				newpos *= 0.5f;
				float newwidth = Mathf.Abs(_um.right.x - ulast.right.x);
				_um.hRTran.sizeDelta = new Vector2(newwidth, _um.hRTran.sizeDelta.y);
				_um.hRTran.localRotation = Quaternion.Euler(0, 0, 0);
				_um.hRTran.localPosition = newpos;
				newpos = 0.5f * (_um.tran.localPosition + ulast.tran.localPosition);
				_um.lRtran.sizeDelta = new Vector2(newwidth, _um.lRtran.sizeDelta.y);
				_um.lRtran.localRotation = Quaternion.Euler(0, 0, 0);
				_um.lRtran.localPosition = newpos;
			}
			else if (distrow != 0)
			{
				Vector3 newpos = (distrow > 0) ? (_um.top + ulast.top) : (ulast.bottom + _um.bottom);
				newpos *= 0.5f;
				float newwidth = Mathf.Abs(_um.top.y - ulast.top.y);
				_um.hRTran.sizeDelta = new Vector2(newwidth, _um.hRTran.sizeDelta.y);
				_um.hRTran.localRotation = Quaternion.Euler(0, 0, 90);
				_um.hRTran.localPosition = newpos;
				newpos = 0.5f * (_um.tran.localPosition + ulast.tran.localPosition);
				_um.lRtran.sizeDelta = new Vector2(newwidth, _um.lRtran.sizeDelta.y);
				_um.lRtran.localRotation = Quaternion.Euler(0, 0, 90);
				_um.lRtran.localPosition = newpos;
			}
			//状态
			_um.SetState(true, true);
			// When a second cell joins, the start cell's special state changes; RemoveFromUnits
			// reverts it once the path shrinks back to one cell.
			if (ulast != null && ulast.unitJson.state == 1)
			{
				ulast.SetSpecialState(true, false);
			}
			if (_um.unitJson.state != 1)
			{
				SoundController.Instance.PlaySe(SoundController.step, false);
			}
		}
	}
	public void RemoveFromUnits(UnitMap _um)
	{
		// Cells after _um are cleared and dropped, while _um itself stays. For example, with path
		// A,B,C,D and B touched, C and D get SetState(false, true) and the path becomes A,B.
		int index = units.IndexOf(_um);
		int cnt = units.Count;
		if (index != cnt - 1)
		{
			for (int i = index + 1; i < cnt; i++)
			{
				units[i].SetState(false, true);
			}
			units.RemoveRange(index + 1, cnt - 1 - index);
		}
		if (units.Count == 1)
		{
			units[0].SetSpecialState(false, false);
		}
	}
	/// <summary>
	/// GameEnd is set first, so SetFillState ignores calls for the rest of the sequence. SetNextMap
	/// saves progress before the board shrinks and the next button slides in, and the 10 coins are
	/// awarded last.
	/// </summary>
	private IEnumerator DelayGameEnd()
	{
		solo = false;
		GameEnd = true;
		mapping = false;
		SoundController.Instance.PlaySe(SoundController.successClip, false);
		particleSystem.gameObject.SetActive(true);
		particleSystem.Play();
		yield return new WaitForSeconds(1.6f);
		MonoSingleton<MapControl>.Instance.SetNextMap();
		yield return new WaitForSeconds(0.2f);
        parent.parent.DOLocalMoveY(400, 0.3f);
        parent.parent.DOScale(0.6f, 0.3f);
		NextBtn.transform.localScale = Vector3.one * 1.5f;
        NextBtn.DOLocalMoveY(-1400, 0.3f);
        yield return new WaitForSeconds(0.3f);
        SoundController.Instance.PlaySe(SoundController.coincollect, false);
        yield return new WaitForSeconds(0.1f);
        MonoSingleton<RewardControl>.Instance.Display(MonoSingleton<UIControl>.Instance.CoinTran.position,10);
	}
    #endregion

    #region NextMap
    public void SetNextMap()
    {
        bool firstPass = false;
        bool totalPassed = false;
        // Stages are numbered across levels as (level - 1) * maxidxinLevel + stage, so with 30
        // stages per level, level 2 stage 5 is 35. Progress is saved only when that number reaches
        // curTopLevelNum, so replaying an earlier stage never moves the save back.
        if(((curLevel-1) * SimpleSingleton<GlobalManager>.Instance.maxidxinLevel + curIdxInLevel)>=
            SimpleSingleton<GlobalManager>.Instance.curTopLevelNum)
        {
            firstPass = true;
        }
        // curLevel and curIdxInLevel advance even on a replay, so RealGoToNext loads the stage
        // after the one just played.
        curIdxInLevel++;
        if (curIdxInLevel > SimpleSingleton<GlobalManager>.Instance.maxidxinLevel)
        {
            curLevel++;
            curIdxInLevel = 1;
            // Past the last stage of level maxLevel, the position stays on that stage and
            // totalPassed is set.
            if (curLevel > maxLevel)
            {
                curLevel --;
                curIdxInLevel = SimpleSingleton<GlobalManager>.Instance.maxidxinLevel;
                totalPassed = true;
            }
        }
        if (firstPass)
        {
            SimpleSingleton<GlobalManager>.Instance.level = curLevel;
            SimpleSingleton<GlobalManager>.Instance.idxinLevel = curIdxInLevel;
            PlayerPrefs.SetInt("level", SimpleSingleton<GlobalManager>.Instance.level);
			PlayerPrefs.SetInt("idxinLevel", SimpleSingleton<GlobalManager>.Instance.idxinLevel);
			Debug.Log(SimpleSingleton<GlobalManager>.Instance.level);
			Debug.Log(SimpleSingleton<GlobalManager>.Instance.idxinLevel);
		}
        // complete becomes 1 only when the saved progress is on the final stage and this call ran
        // past it. Any other saved position resets it to 0, and a save on the final stage without
        // running past it writes nothing.
        if(SimpleSingleton<GlobalManager>.Instance.level == maxLevel &&
        SimpleSingleton<GlobalManager>.Instance.idxinLevel == SimpleSingleton<GlobalManager>.Instance.maxidxinLevel)
        {
            if (totalPassed)
            {
                PlayerPrefs.SetInt("complete", 1);
                MonoSingleton<HintControl>.Instance.DisplayHint("您已通关！请等待开发者添加新的关卡！",15);
            }
        }
        else
        {
            PlayerPrefs.SetInt("complete", 0);
        }
    }
    public void GoToNext()
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
        // Both callbacks of either ad call RealGoToNext, so the next map loads however the ad
        // ends; the video ad is checked before the full-screen one.
        if (MonoSingleton<AdsManager>.Instance.IsTimeToAD(AdsManager.GameAdType.MusicVideo))
        {
            MonoSingleton<AdsManager>.Instance.RegisterEvent(() =>
            {
                RealGoToNext();
            },()=>
            {
                RealGoToNext();
            });
            MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();

        }
        else if (MonoSingleton<AdsManager>.Instance.IsTimeToAD(AdsManager.GameAdType.Full))
        {
            MonoSingleton<AdsManager>.Instance.RegisterEventFullScreen(() =>
            {
                RealGoToNext();
            },()=>
			{
                RealGoToNext();

            });

            MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();
        }
        else
        {
            RealGoToNext();
        }
    }
    public void RealGoToNext()
	{
        MonoSingleton<MapControl>.Instance.GenerateMap(MonoSingleton<MapControl>.Instance.curLevel, MonoSingleton<MapControl>.Instance.curIdxInLevel);
    }
	#endregion
	#region UGUI 按钮
	/// <summary>
	/// PointDown sends Begin, and PointUp sends End, which checks for a win.
	/// </summary>
	public void PointDown()
	{
		SetFillState(FillState.Begin, null);
	}
	public void PointUp()
	{
		SetFillState(FillState.End, null);
	}
	#endregion
}
