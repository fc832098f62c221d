/// <summary>
/// isLoading is true from a scene change until the new scene is ready for input.
/// </summary>
public class CusSceneManager : SimpleSingleton<CusSceneManager>
{
    public bool isLoading;
}
