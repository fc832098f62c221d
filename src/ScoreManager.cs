/*
 * Holds a score that GetScore returns as it is.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public int score;

    public int GetScore()
    {
        return score;
    }
}
