using System.Collections.Generic;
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
    private List<GameObject> screens = new List<GameObject>();

    private void Start()
    {
        // The board is ready for input once the scene has started.
        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
    }

    public GameObject SpawnUIScreen(string _name)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Screens/" + _name), screenParent);
        screens.Add(go);
        return go;
    }

    /// <summary>
    /// Closes the spawned screens and starts a new round: score cleared, timer running.
    /// </summary>
    public void RestartGamePlay()
    {
        foreach (GameObject go in screens)
        {
            Destroy(go);
        }
        screens.Clear();
        FindObjectOfType<ScoreManager>().score = 0;
        MonoSingleton<GamePlay>.Instance.timeSlider.isPaused = false;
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
