/*
 * Writes to Unity's console only while static enableDebug is true.
 */
using UnityEngine;


/// <summary>
/// 调式,log输出
/// </summary>
public class Debuger
{
    static bool enableDebug = false;

    public static void Log(string str)
    {
        if (enableDebug)
            Debug.Log(str);
    }
}
