/// <summary>
/// Five modes numbered one to five, so default zero names none.
/// </summary>
public enum GameMode
{
	CLASSIC = 1,
	TIMED,
	BLAST,
	ADVANCE,
	CHALLENGE,
}
