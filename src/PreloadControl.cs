/*
 * Waits a hundredth of a second after starting, then asks the shared SceneControl instance to move
 * to the HexCity scene.
 */
using System.Collections;
using UnityEngine;

public class PreloadControl : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(DelayStart());
    }

    private IEnumerator DelayStart()
    {
        yield return new WaitForSeconds(0.01f);
        SceneControl.instance.TransiteScene(SceneControl.HexCity, true, null);
    }
}
