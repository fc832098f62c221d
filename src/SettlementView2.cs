/*
 * Shows the run's result: score, best score and the game-over snapshot from GameControl. Leaving
 * goes to the main city after a ShowLowInterstitial call. AgainAction replays MergeScene, using
 * the held load from DelaySetCanavs when that coroutine has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettlementView2 : MonoBehaviour
{
    public RawImage shortcutIcon;
    public Text scoreText;

    public Text bestText;

    private AsyncOperation ao;

    // Use this for initialization
    void Start()
    {
        scoreText.text = MonoSingleton<UIControl2>.Instance.score.ToString();
        // Saves the larger of the two, so score 120 with best 90 stores 120.
        var val = MonoSingleton<UIControl2>.Instance.score > MonoSingleton<UIControl2>.Instance.bestScore
            ? MonoSingleton<UIControl2>.Instance.score
            : MonoSingleton<UIControl2>.Instance.bestScore;
        PlayerPrefs.SetInt("bestScore", val);
        bestText.text = val.ToString();

        shortcutIcon.texture = MonoSingleton<GameControl>.Instance.shortcutTexture;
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

    IEnumerator DelaySetCanavs()
    {
        scoreText.transform.parent.GetComponent<CanvasGroup>().alpha = 0.01f;
        yield return new WaitForSeconds(0.05f);
        scoreText.transform.parent.GetComponent<CanvasGroup>().alpha = 1f;
        ao = SceneManager.LoadSceneAsync("MergeScene");
        // With activation off, the load stops at 0.9 progress until AgainAction allows it.
        ao.allowSceneActivation = false;
    }
    
    public void AgainAction()
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);

        if (ao != null)
        {
            ao.allowSceneActivation = true;
            return;
        }

        // Without a held operation the scene loads synchronously.
        SceneManager.LoadScene("MergeScene");
    }
}
