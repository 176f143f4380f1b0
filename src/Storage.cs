using UnityEngine;

/// <summary>
/// The user kept on this device (PlayerPrefs): name, email, wallet keys, the password only when
/// the player chose to save it, and the last move of each match.
/// </summary>
public static class Storage
{
    private const string USERNAME = "username";
    private const string EMAIL = "email";
    private const string WALLET = "walletAddress";
    private const string PRIVATE_KEY = "privateKey";
    private const string PASSWORD = "password";
    private const string SAVE_PW = "savePW";
    private const string LAST_MOVE = "lastMove_";

    public static bool SavePW
    {
        get { return PlayerPrefs.GetInt(SAVE_PW, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(SAVE_PW, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static bool UserDataExists()
    {
        return PlayerPrefs.GetString(USERNAME, "") != "";
    }

    public static void SaveUserData()
    {
        PlayerPrefs.SetString(USERNAME, Static.username ?? "");
        PlayerPrefs.SetString(EMAIL, Static.email ?? "");
        PlayerPrefs.SetString(WALLET, Static.walletAddress ?? "");
        PlayerPrefs.SetString(PRIVATE_KEY, Static.privateKey ?? "");
        if (SavePW)
            PlayerPrefs.SetString(PASSWORD, Static.password ?? "");
        else
            PlayerPrefs.DeleteKey(PASSWORD);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Fills Static from the stored user; with nothing stored the email stays null and the
    /// wallet address is empty.
    /// </summary>
    public static void LoadUserData()
    {
        Static.walletAddress = PlayerPrefs.GetString(WALLET, "");
        if (!PlayerPrefs.HasKey(USERNAME))
            return;
        Static.username = PlayerPrefs.GetString(USERNAME, "");
        Static.email = PlayerPrefs.GetString(EMAIL, "");
        Static.privateKey = PlayerPrefs.GetString(PRIVATE_KEY, "");
        if (SavePW)
            Static.password = PlayerPrefs.GetString(PASSWORD, "");
    }

    public static RSBE.TYPE getLastMove(string matchId)
    {
        return (RSBE.TYPE)PlayerPrefs.GetInt(LAST_MOVE + matchId, (int)RSBE.TYPE.NONE);
    }

    public static void saveLastMove(string matchId, RSBE.TYPE type)
    {
        PlayerPrefs.SetInt(LAST_MOVE + matchId, (int)type);
        PlayerPrefs.Save();
    }

    public static void clearLastMove(string matchId)
    {
        PlayerPrefs.DeleteKey(LAST_MOVE + matchId);
        PlayerPrefs.Save();
    }
}
