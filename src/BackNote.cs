using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The board behind the tiles. A press that reaches it while playing missed every tile: it is a
/// wrong tap, shown as a red tile in the pressed lane.
/// </summary>
public class BackNote : MonoBehaviour, IPointerDownHandler
{
    public Image redTile;

    private Action<Vector2> pressCB;
    private Vector2 pressPos;
    private bool registered;

    public void Reset()
    {
        redTile.gameObject.SetActive(false);
        if (!registered)
        {
            registered = true;
            SimpleSingleton<SongRuntimeManager>.Instance.RegisterGameOverCB(null, null, OnContinue);
        }
    }

    private void OnDestroy()
    {
        SimpleSingleton<SongRuntimeManager>.Instance.UnRegisterGameOverCB(null, null, OnContinue);
    }

    public void RegisterBroadCast(Action<Vector2> _cb)
    {
        pressCB += _cb;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SongManager.instance.SPE != SongPhase.PLAYING)
        {
            return;
        }

        Vector3 _v = SongManager.instance.ScreenToCanvas(eventData.position);
        _v -= SongManager.displayFrame.frameBasePosRelativeLB;
        pressPos = _v;
        if (pressCB != null)
        {
            pressCB(pressPos);
        }
        SongManager.instance.BackGroundPressResult(null);
    }

    public void BackGroundPressResult(NotePlay np)
    {
        DisplayFrame _df = SongManager.displayFrame;
        int _lane = Mathf.Clamp((int) (pressPos.x / _df.singleWidth), 0, _df.passCnt - 1);
        redTile.rectTransform.anchoredPosition = new Vector2(_df.BornInX[_lane], pressPos.y - _df.singleHeight * 0.5f);
        redTile.rectTransform.sizeDelta = new Vector2(_df.singleWidth, _df.singleHeight);
        redTile.gameObject.SetActive(true);
        StartCoroutine(Shake());
    }

    private IEnumerator Shake()
    {
        yield return new WaitForSeconds(0.5f);
        SongManager.instance.shakeOver = true;
    }

    //a continued song waits for the next tap on a tile
    private void OnContinue()
    {
        redTile.gameObject.SetActive(false);
        SongManager.instance.SPE = SongPhase.INTERVAL;
    }
}
