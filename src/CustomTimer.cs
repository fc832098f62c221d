using UnityEngine;

/// <summary>
/// A countdown: SetTime arms it, isToTime is true once the time is up (and before it is first
/// armed). It counts frames at 60 a second or reads Time.time.
/// </summary>
public class CustomTimer
{
    private bool withFrame;
    private float endTime;

    public CustomTimer(bool _withFrame)
    {
        withFrame = _withFrame;
    }

    private float Now
    {
        get { return withFrame ? Time.frameCount / 60f : Time.time; }
    }

    public bool isToTime
    {
        get { return Now >= endTime; }
    }

    public void SetTime(int _second, int _millisecond)
    {
        endTime = Now + _second + _millisecond * 0.001f;
    }
}
