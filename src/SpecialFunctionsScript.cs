using UnityEngine;
using System.Collections;

/// <summary>
/// Small helpers shared by the scripts: frame and real-time waits to run with
/// "yield return StartCoroutine(...)", and a string cut.
/// </summary>
public static class SpecialFunctionsScript
{
    #region Methods
    //Wait for the given number of frames
    public static IEnumerator WaitForFrameCoroutine(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
    }

    //Wait for the given number of seconds in real time, so it also ends while the game is paused (Time.timeScale at 0)
    public static IEnumerator WaitForRealSecondsCoroutine(float seconds)
    {
        float endTime = Time.realtimeSinceStartup + seconds;

        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
        }
    }

    //Return the string cut to at most max characters
    public static string Truncate(string value, int max)
    {
        if (string.IsNullOrEmpty(value) || value.Length <= max)
            return value;

        if (max <= 0)
            return string.Empty;

        return value.Substring(0, max);
    }
    #endregion
}
