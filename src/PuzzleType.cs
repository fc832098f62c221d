/// <summary>
/// Three puzzle kinds numbered one to three; zero names none.
/// </summary>
public enum PuzzleType
{
    HEX = 1,
    SQUARE = 2,
    Game2048 = 3
}
