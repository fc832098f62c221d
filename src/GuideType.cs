/// <summary>
/// Three values from zero, with Null as the default zero.
/// </summary>
public enum GuideType
{
    Null,Order,PlayIsFirst
}
