using UnityEngine;

/// <summary>
/// The hex puzzle's mode and screen names.
/// </summary>
public class GameController : MonoSingleton<GameController>
{
    public static GameMode gameMode = GameMode.CLASSIC;

    public string GetRealPrefabName(string _name)
    {
        return _name;
    }
}
