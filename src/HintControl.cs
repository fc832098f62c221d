/*
 * Shows a hint object with its text, then hides it after a set number of seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintControl : MonoSingleton<HintControl>
{
    public GameObject hintObj;
    public Text hintText;

    /// <summary>
    /// Shows _text for _time seconds.
    /// </summary>
    public void DisplayHint(string _text, int _time)
    {
        hintText.text = _text;
        hintObj.SetActive(true);
        // Cancelling first lets a new hint run its full time instead of being hidden early by an
        // older timer.
        CancelInvoke("HideHint");
        Invoke("HideHint", _time);
    }

    private void HideHint()
    {
        hintObj.SetActive(false);
    }
}
