/// <summary>
/// Four states valued zero to three; Idle is the default.
/// </summary>
public enum HexGameStep
{
    Idle, Pause, Playing, Over
}
