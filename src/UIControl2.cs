/*
 * Holds the run's score and shows it beside the stored best. Start resets the score, reads
 * bestScore from PlayerPrefs and shows the guide, which BeginAction hides. Saving the best is left
 * to the settlement view. DisplaySettlement waits for the end animation before the interstitial
 * and the settlement view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIControl2 : MonoSingleton<UIControl2>
{
    public Text scoreText;

    public Text bestText;

    public int score;

    public GameObject guideObj;

    public int bestScore;

    // Use this for initialization
    void Start()
    {
        score = 0;
        // A zero delta just redraws the text.
        RefreshScore(0);
        bestScore = PlayerPrefs.GetInt("bestScore", 0);
        bestText.text = "最佳分数: " + bestScore;
        guideObj.active = true;
        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
    }

    // Update is called once per frame
    void Update()
    {
    }


    public void OnPauseButtonPressed()
    {
        MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();
        SoundController.Instance.StopBgmImmediately();
        //播放点击音效
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        SceneControl.instance.TransiteScene(SceneControl.MainCity);
    }

    public void BeginAction()
    {
        guideObj.active = false;
    }

    /// <summary>
    /// Adds the delta, so a negative value lowers the score.
    /// </summary>
    public void RefreshScore(int val)
    {
        score += val;
        scoreText.text = score.ToString();
    }

    public void BombAction()
    {
    }

    public void DisplayRelive()
    {
        SimpleSingleton<UIManager>.Instance.Open("Prefabs/ReliveView", transform);
    }

    public void DisplaySettlement()
    {
        StartCoroutine(DelayDisplaySettlement());
    }

    IEnumerator DelayDisplaySettlement()
    {
        //动画等待时间
        yield return new WaitForSeconds(0.72f);
        MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();
        SimpleSingleton<UIManager>.Instance.Open("Prefabs/SettlementView", transform);
    }
}
