using UnityEngine.UI;

/// <summary>
/// An invisible graphic: it draws nothing but still takes presses.
/// </summary>
public class Empty4Raycast : Graphic
{
}
