using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.SocketIO;
using Roshambo.Networking;
using Roshambo.Scripts.Gameplay;

/// <summary>
/// Session and scene state shared across the scenes; the user fields are loaded by Storage at start.
/// </summary>
public static class Static
{
    public static int MajorVersion = 1;
    public static int MinorVersion = 0;
    public static int Revision = 0;
    public static int season = 1;

    public static string serverUrl = "http://127.0.0.1:3000";
    private static string ethUrl;

    /// <summary>
    /// The chain's JSON-RPC node; follows serverUrl until it is set.
    /// </summary>
    public static string ethNetworkURL
    {
        get { return ethUrl ?? serverUrl + "/eth"; }
        set { ethUrl = value; }
    }

    public static string username;
    public static string email;
    public static string password;
    public static string sessionToken;
    /// <summary>
    /// The email the last password reset code was requested for (the reset form's account).
    /// </summary>
    public static string resetEmail;
    /// <summary>
    /// Empty, or null after an aborted creation, means no wallet yet: RegisterMenu creates one then.
    /// </summary>
    public static string walletAddress = "";
    public static string privateKey;

    public static Modal modal;
    public static PlayerData playerData;
    public static GameObject mainBg;
    public static bool mouseCanDrag = true;

    public static MatchData currentMatch;
    public static MatchData nextMatch;
    public static List<MatchData> MatchHistory = new List<MatchData>();
    public static GameplayManager gameplay;
    public static CardGrid playerGrid;
    public static CardGrid opponentGrid;
    public static string result;

    public static MonoBehaviour routines;
    public static SocketClient socketClient;
    public static TimeSpan serverTimeOffset;

    /// <summary>
    /// Wraps a socket callback so an exception inside it is logged instead of escaping.
    /// </summary>
    public static SocketIOCallback callback(SocketIOCallback cb)
    {
        return (socket, packet, args) =>
        {
            try
            {
                cb(socket, packet, args);
            }
            catch (Exception e)
            {
                Debug.LogError("Socket callback failed: " + e);
            }
        };
    }
}
