/*
 * Holds only a pause flag, which PauseTimer sets to true.
 */
using UnityEngine;

public class TimeSlider : MonoBehaviour
{
    public bool isPaused;

    public void PauseTimer()
    {
        isPaused = true;
    }
}
