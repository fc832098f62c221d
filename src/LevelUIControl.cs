/*
 * Drives the level browser, which has a first page listing levels and a second page listing one
 * level's stages. Both pages sit inside one CanvasGroup that stays hidden until a Display method
 * runs, and BackFirst hides it again and returns to the map. Items are spawned by
 * LoadManager.LoadSeed into the levels and secondLevels lists and then filled in by index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.U2D;


public class LevelUIControl : MonoSingleton<LevelUIControl>
{
    public CanvasGroup cg;
    public Transform totalLevelTran;
    public Transform secondLevelTran;

    private void Start()
	{
        // The panel starts invisible and ignores clicks; DisplayTotalLevel or DisplaySecondLevel
        // turns it on.
        cg.alpha = 0;
        cg.blocksRaycasts = false;
	}
	//数值
	//UI
	public Transform totalLevelGrid;
    public Transform secondLevelGrid;
    /*******************************主界面*******************************/
    public void DisplayTotalLevel()
	{
        cg.blocksRaycasts = true;
        cg.alpha = 1;
        totalLevelTran.gameObject.SetActive(true);
        secondLevelTran.gameObject.SetActive(false);
        // The loop needs levelNames and the seeded levels list to hold at least 20 entries; item i
        // gets level i + 1.
        int cnt = 20;
        SimpleSingleton<LoadManager>.Instance.LoadSeed(levels, totalLevelGrid, cnt, levelPrefab, true);
        for (int i= 0;i< cnt; i++)
		{
            levels[i].GetComponent<LevelItem>().SetData(i + 1,SimpleSingleton<GlobalManager>.Instance.levelNames[i]);
		}
    }

    public LevelItem displayLevelItem;
    public SpriteAtlas atlas;
    public SpriteAtlas atlas7;
    public void DisplaySecondLevel(int _level)
	{
        cg.alpha = 1;
        cg.blocksRaycasts = true;
        totalLevelTran.gameObject.SetActive(false);
        secondLevelTran.gameObject.SetActive(true);
        SimpleSingleton<LoadManager>.Instance.LoadSeed(secondLevels, secondLevelGrid, SimpleSingleton<GlobalManager>.Instance.maxidxinLevel, secondLevelPrefab, true);
        for (int i= 0;i < SimpleSingleton<GlobalManager>.Instance.maxidxinLevel; i++)
		{
            Sprite spr = null;
            // Stage sprites are named level_stage, so level 3 stage 12 is "3_12". Levels 1 to 6
            // read from atlas, and level 7 onward reads from atlas7.
            if(_level < 7)
			{
                spr = atlas.GetSprite(_level + "_" + (i + 1));
            }
            else
			{
                spr = atlas7.GetSprite(_level + "_" + (i + 1));
            }
           
            secondLevels[i].GetComponent<SingleLevelItem>().SetData(_level, i+1, spr);
        }

        // Levels are 1-based, so the name index is _level - 1.
        displayLevelItem.SetData(_level, SimpleSingleton<GlobalManager>.Instance.levelNames[_level-1]);
    }

    /*******************************第二界面*******************************/
    public void BackSecond()
	{
        // This only swaps the pages; the panel itself stays visible.
        totalLevelTran.gameObject.SetActive(true);
        secondLevelTran.gameObject.SetActive(false);
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
    }
    //列表
    private List<GameObject> levels = new List<GameObject>();
    private List<GameObject> secondLevels = new List<GameObject>();
    //UI
    public GameObject levelPrefab;
    public GameObject secondLevelPrefab;
	public void BackFirst()
	{
        cg.alpha = 0;
        cg.blocksRaycasts = false;
        MonoSingleton<UIControl>.Instance.DisplayMap();
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
    }
}
