/*
 * Moves its object's local position along a linear, quadratic or cubic Bézier curve, chosen by how
 * many points SetPath receives (2, 3 or 4). Update advances a timer each frame, waits out the
 * delay, maps elapsed time to a 0–1 rate and evaluates the curve. At rate 1 it stops and fires the
 * callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BezierDisplayer : MonoBehaviour
{
    /// <summary>
    /// Null means idle, so Update returns at once.
    /// </summary>
    private enum BezierPow
    {
        Null = 0,
        One = 1,
        Second = 2,
        Third = 3
    }

    private BezierPow bezierPow = BezierPow.Null;

    private float rate;
    private float curTime;
    private float duration;
    private float delayTime;
    private Vector3 tarPos;
    private List<Vector3> posList;
    private Action callBack;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (bezierPow == BezierPow.Null)
            return;
        curTime += Time.deltaTime;
        if (curTime < delayTime)
            return;
        // Example: delay 0.5, duration 2 and curTime 1.5 give rate 0.5, so a quadratic lands at
        // 0.25·P0 + 0.5·P1 + 0.25·P2.
        rate = (curTime - delayTime) / duration;
        if (rate >= 1f)
        {
            rate = 1;
        }
        if (bezierPow == BezierPow.One)
        {
            tarPos = (1 - rate) * posList[0] + rate * posList[1];
        }
        //2阶贝塞尔
        else if (bezierPow == BezierPow.Second)
        {
            tarPos = (1 - rate) * (1 - rate) * posList[0] + 2 * (1 - rate) * rate * posList[1] +
                     rate * rate * posList[2];
        }
        else if (bezierPow == BezierPow.Third)
        {
            tarPos = (1 - rate) * (1 - rate) * (1 - rate) * posList[0] + 3 * (1 - rate) * (1 - rate) * rate * posList[1] +
                     3 * (1 - rate) * rate * rate * posList[2] + rate * rate * rate * posList[3];
        }

        transform.localPosition = tarPos;
        if (rate >= 1f)
        {
            // Resetting the mode ends the motion, so later frames return before touching the
            // position.
            bezierPow = BezierPow.Null;
            if (callBack != null)
                callBack();
            callBack = null;
        }
    }

    public void SetPath(Vector3[] arr, float dur, float delay, Action callback)
    {
        posList = new List<Vector3>(arr);
        callBack = callback;
        delayTime = delay;
        duration = dur;
        curTime = 0;
        // Counts other than 2, 3 or 4 leave the mode unchanged.
        if (posList.Count == 2)
        {
            bezierPow = BezierPow.One;
        }
        else if (posList.Count == 3)
        {
            bezierPow = BezierPow.Second;
        }
        else if (posList.Count == 4)
        {
            bezierPow = BezierPow.Third;
        }
    }
}
