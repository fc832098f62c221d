/// <summary>
/// Nine single-bit values, doubling from O at one to G at 256.
/// </summary>
public enum NOTE_DURATION_TYPE
{
    O = 1,
    N = 2,
    M = 4,
    L = 8,
    K = 16,
    J = 32,
    I = 64,
    H = 128,
    G = 256
}
