using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hex puzzle's mode and screen names.
/// </summary>
public class GameController : MonoSingleton<GameController>
{
    public static GameMode gameMode = GameMode.CLASSIC;

    public string GetRealPrefabName(string _name)
    {
        return _name;
    }
}

/// <summary>
/// The hex puzzle's screens, spawned over the board from Resources/Screens.
/// </summary>
public class StackManager : MonoSingleton<StackManager>
{
    public Transform screenParent;

    private void Start()
    {
        // The board is ready for input once the scene has started.
        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
    }

    public GameObject SpawnUIScreen(string _name)
    {
        return Instantiate(Resources.Load<GameObject>("Screens/" + _name), screenParent);
    }

    /// <summary>
    /// Starts a new round: HexCity afresh, with its screens closed, score cleared, timer running
    /// and no coins counted.
    /// </summary>
    public void RestartGamePlay()
    {
        SceneControl.instance.TransiteScene(SceneControl.HexCity);
    }
}

public class GamePlay : MonoSingleton<GamePlay>
{
    public TimeSlider timeSlider;
}

public class TimeSlider : MonoBehaviour
{
    public bool isPaused;

    public void PauseTimer()
    {
        isPaused = true;
    }
}

public class ScoreManager : MonoBehaviour
{
    public int score;

    public int GetScore()
    {
        return score;
    }
}

public class GameOver : MonoBehaviour
{
    public Text scoreText;
    public Text rewardText;

    public void SetLevelScore(int _score, int _reward)
    {
        scoreText.text = _score.ToString();
        rewardText.text = "+" + _reward;
    }
}
