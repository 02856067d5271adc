/*
 * Static helpers for Unix time, the app's version and identifier, and enum parsing.
 */
using System;
using UnityEngine;

public class Util
{
    /// <summary>
    /// Whole seconds of Unix time.
    /// </summary>
    public static int GetCurrentSecondTime()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static string GetAppVersion()
    {
        return Application.version;
    }

    public static string GetPackageName()
    {
        return Application.identifier;
    }

    public static T ConvertStringToEnum<T>(string value)
    {
        // Matching ignores case, so "Story" parses to story; a name that is not in the enum
        // throws.
        return (T)Enum.Parse(typeof(T), value, true);
    }
}
