/// <summary>
/// Three ending causes with explicit values zero, one and two.
/// </summary>
public enum GameOverReason
{
	OUT_OF_MOVES = 0,
	BOMB_COUNTER_ZERO = 1,
	TIME_OVER = 2,
}
