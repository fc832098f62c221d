/*
 * Shows one level entry in the level list as locked, in progress or finished, judged against the
 * saved level in GlobalManager. On click it either shows a hint or opens that level's stage page
 * through LevelUIControl.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
    //数值
    private int level;
    //UI
    public Text nameText;
    public Text progressText;

    public CanvasGroup cg;

    public bool vaild = true;

    public void SetData(int _level, string _name)
	{
        level = _level;
        nameText.text = _name;
        // Levels above the saved level are dimmed to 0.5 and return early, keeping their old
        // progress text; ClickAction treats any alpha below 1 as locked.
        if (_level > SimpleSingleton<GlobalManager>.Instance.level)
        {
            cg.alpha = 0.5f;
            return;
        }

        cg.alpha = 1;
        if (_level < SimpleSingleton<GlobalManager>.Instance.level)
        {
            progressText.text = "30 / 30";
        }
        else
		{
            // idxinLevel is the next stage to play, so idxinLevel 5 shows "4 / 30".
            progressText.text = (SimpleSingleton<GlobalManager>.Instance.idxinLevel -1 )+ " / 30";
        }
    }
    private void Start()
    {
    }
    public void ClickAction()
	{
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
        if (cg.alpha < 1)
        {
            // Locked levels past MapControl.MaxLevel get a different hint from levels that are
            // merely above the player's level.
            if (level > MonoSingleton<MapControl>.Instance.MaxLevel)
            {
                CommonHintDlg.instance.OpenHintBox("暂未开放!", EHintBoxStyle.eStyle_Normal, 0.2f, 0.2f);
                return;
            }
            CommonHintDlg.instance.OpenHintBox("等级不足!", EHintBoxStyle.eStyle_Normal, 0.2f, 0.2f);
            return;
        }
        if (!vaild)
        {
            return;
        }
        MonoSingleton<LevelUIControl>.Instance.DisplaySecondLevel(level);
    }
}
