/*
 * Start screen, shown on load and hidden when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Start : UIBase
{
    private void Start()
    {
        SetCG(1);
    }

    public void PressAndStart()
    {
        SetCG(0);
    }
}
