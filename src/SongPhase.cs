/// <summary>
/// Six phases valued zero to five in declared order, NULL first.
/// </summary>
public enum SongPhase
{
    NULL, STARTING, PLAYING, PREOVER, OVER, INTERVAL
}
