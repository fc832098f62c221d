/*
 * Shows a final score and its reward on the game-over panel, with the reward written as "+5".
 */
using UnityEngine;
using UnityEngine.UI;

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
