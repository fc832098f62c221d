/*
 * Drives the in-game HUD. Each button handler first checks InputManager.canInput and plays a
 * click, then restarts via StackManager, leaves for the main city, or brings the board back from
 * the menu. Rescue and game-over flows wait (pausing the timer in timed modes), spawn their screen
 * through StackManager, and may show an ad. Coins picked up during play fly to the counter and
 * accumulate in coinCnt. coinCnt is handed to DataManager.SyncGoldStar on leaving or at game over,
 * while the label shows stored gold plus coinCnt.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayUI : MonoSingleton<GamePlayUI>
{
    [SerializeField]
    private GameObject alertWindow;

    public GameOverReason currentGameOverReson;

    public RectTransform boardTran;
    public RectTransform menuTran;

    public Transform btnTran;

    public CanvasGroup menucg;
    public CanvasGroup closecg;

    public GameObject leftTouch;

    /// <summary>
    /// Session coins, counted only when a coin's fly animation finishes and displayed on top of
    /// DataManager.GoldCnt.
    /// </summary>
    private int coinCnt;
    public Text coinText;
    public Text debugText;
    public Transform coin;
    public GameObject coinPrefab;

    /// <summary>
    /// Set only by DisplayBoard; true while the menu is shown instead of the board.
    /// </summary>
    private bool isMenuDisplay;

    private void Start()
    {
        leftTouch.active = false;
        coinText.text = DataManager.Instance.GoldCnt.ToString();
    }

    public void OnResetGame()
    {
        if (InputManager.Instance.canInput())
        {
            SoundController.Instance.PlaySe(SoundController.se_common_click);
            MonoSingleton<StackManager>.Instance.RestartGamePlay();
        }
    }

    public void OnPauseButtonPressed()
    {
        if (InputManager.Instance.canInput())
        {
            // The interstitial request and gold sync happen before the scene transition starts.
            MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();

            DataManager.Instance.SyncGoldStar(coinCnt);
            SoundController.Instance.StopBgmImmediately();
            SoundController.Instance.PlaySe(SoundController.se_common_click);
            SceneControl.instance.TransiteScene(SceneControl.MainCity);
        }
    }

    public void OnCloseButtonPressed()
    {
        if (InputManager.Instance.canInput())
        {
            SoundController.Instance.PlaySe(SoundController.se_common_click);
            DisplayBoard(true);
        }
    }

    public void OnResetButtonPressed()
    {
        if (InputManager.Instance.canInput())
        {
            SoundController.Instance.PlaySe(SoundController.se_common_click);
            MonoSingleton<StackManager>.Instance.RestartGamePlay();
            // The restart happens either way; a full-screen ad follows only when AdsManager
            // reports it is due.
            if (MonoSingleton<AdsManager>.Instance.IsTimeToAD(AdsManager.GameAdType.Full))
            {
                MonoSingleton<AdsManager>.Instance.RegisterEventFullScreen();
                MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();
            }
        }
    }

    public void ShowRescue(GameOverReason reason)
    {
        Debug.Log("fail is : " + reason.ToString());
        currentGameOverReson = reason;
        StartCoroutine(ShowRescueScreen(reason));
    }

    private IEnumerator ShowRescueScreen(GameOverReason reason)
    {
        // Only TIMED and CHALLENGE modes pause the time slider while the rescue flow runs.
        if (GameController.gameMode == GameMode.TIMED || GameController.gameMode == GameMode.CHALLENGE)
        {
            MonoSingleton<GamePlay>.Instance.timeSlider.PauseTimer();
        }
        // Waits out the whole alert cycle, 0.5 s plus 1.2 s, so the rescue screen appears about
        // 1.7 s after ShowRescue.
        yield return StartCoroutine(DelayDisplayAlert());
        string screenName = MonoSingleton<GameController>.Instance.GetRealPrefabName("Rescue");
        MonoSingleton<StackManager>.Instance.SpawnUIScreen(screenName);
    }

    public void DisplayAlert()
    {
        StartCoroutine(DelayDisplayAlert());
    }

    /// <summary>
    /// Shows alertWindow after 0.5 s and hides it 1.2 s later; DisplayAlert runs this same cycle
    /// without spawning a screen.
    /// </summary>
    IEnumerator DelayDisplayAlert()
    {
        yield return new WaitForSeconds(0.5f);
        alertWindow.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        alertWindow.SetActive(false);
    }

    public void ShowGameOver(float delay)
    {
        // Coins are synced at once, before the delay, not when the screen spawns.
        DataManager.Instance.SyncGoldStar(coinCnt);
        StartCoroutine(DelayShowGameOver(delay));
    }

    private IEnumerator DelayShowGameOver(float delay)
    {
        yield return new WaitForSeconds(delay);
        string screenName = MonoSingleton<GameController>.Instance.GetRealPrefabName("GameOver");
        GameObject go = MonoSingleton<StackManager>.Instance.SpawnUIScreen(screenName);
        go.GetComponent<GameOver>().SetLevelScore(FindObjectOfType<ScoreManager>().GetScore(), 10);

        // The reward video is checked first, and the interstitial only when the video is not due,
        // so at most one ad starts per game over.
        if (MonoSingleton<AdsManager>.Instance.IsTimeToAD(AdsManager.GameAdType.HexVideo))
        {
            MonoSingleton<AdsManager>.Instance.RegisterEvent();
            MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
        }
        else if (MonoSingleton<AdsManager>.Instance.IsTimeToAD(AdsManager.GameAdType.Full))
        {
            MonoSingleton<AdsManager>.Instance.RegisterEventFullScreen();
            MonoSingleton<AdsManager>.Instance.ShowLowInterstitial();
        }
    }

    public void AddCoin(int cnt ,Vector3 pos)
    {
        GameObject go = Instantiate<GameObject>(coinPrefab);
        // Parenting to the prefab's parent keeps the clone in the same UI hierarchy; position is
        // then set in world space.
        go.transform.SetParent(coinPrefab.transform.parent);
        go.transform.localScale = Vector3.one;
        go.transform.position = pos;
        go.SetActive(true);
        // The coin flies to the counter in 0.45 s, then the counter grows to 1.2 over 0.16 s and
        // shrinks back over 0.12 s.
        go.transform.DOMove(coin.position, 0.45f).OnComplete(() =>
        {
            Destroy(go);

            coin.DOScale(1.2f, 0.16f);
            coin.DOScale(1, 0.12f).SetDelay(0.16f);

            // Each landed coin adds one; with GoldCnt 50 and two coins landed, the label reads 52.
            coinCnt += 1;
            coinText.text = (DataManager.Instance.GoldCnt + coinCnt).ToString();
        });
    }

    /// <summary>
    /// Shows the board (true), or hides it and shows the menu in its place (false); the close
    /// button goes with the menu.
    /// </summary>
    public void DisplayBoard(bool state)
    {
        isMenuDisplay = !state;
        boardTran.gameObject.SetActive(state);
        menuTran.gameObject.SetActive(!state);
        // Fades go to 0 when the board shows; raycasts are blocked only while the menu is visible,
        // so hidden groups take no clicks.
        menucg.DOFade(state ? 0 : 1, 0.3f);
        menucg.blocksRaycasts = !state;
        closecg.DOFade(state ? 0 : 1, 0.3f);
        closecg.blocksRaycasts = !state;
    }
}
