/// <summary>
/// Three steps with implicit values zero to two, LOGIN first.
/// </summary>
public enum GameStep
{
	LOGIN,
    UI,
    PLAY
}
