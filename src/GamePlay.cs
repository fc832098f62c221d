/*
 * Gives the play screen's TimeSlider to other code through the singleton.
 */
using UnityEngine;

public class GamePlay : MonoSingleton<GamePlay>
{
    public TimeSlider timeSlider;
}
