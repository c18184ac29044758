/*
 * Passes a format string and its arguments to Unity's Debug.LogFormat.
 */
using UnityEngine;

public static class Util
{
    public static void Trace(string format, params object[] args)
    {
        Debug.LogFormat(format, args);
    }
}
