using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Small helpers: email check, clipboard, durations and null checks.
/// </summary>
public static class UTools
{
    private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static bool IsValidEmail(string email)
    {
        return emailPattern.IsMatch(email);
    }

    public static string Clipboard
    {
        get { return GUIUtility.systemCopyBuffer; }
        set { GUIUtility.systemCopyBuffer = value; }
    }

    /// <summary>
    /// e.g. 30 gives "30s" and 125 gives "2m 5s".
    /// </summary>
    public static string timeString(int seconds)
    {
        int minutes = seconds / 60;
        return minutes > 0 ? string.Format("{0}m {1}s", minutes, seconds % 60) : seconds + "s";
    }

    public static bool IsAllNull(object[] items)
    {
        foreach (object item in items)
        {
            if (item != null)
                return false;
        }
        return true;
    }
}
