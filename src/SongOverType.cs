/// <summary>
/// Four values zero to three, Null being the default zero.
/// </summary>
public enum SongOverType
{
    Null, Red,End,OverStep
}
