using UnityEngine;
using UnityEngine.SceneManagement;
using Roshambo.Networking;

/// <summary>
/// Bootstrap behaviour of the first scene: kept across scenes, it runs the shared coroutines,
/// creates the socket client, loads the stored user and opens the main menu.
/// </summary>
public class Main : MonoBehaviour
{
    public static bool useDebugPanel = true;

    [SerializeField]
    private GameObject mainBg;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Static.routines = this;
        Static.socketClient = new SocketClient();
        Storage.LoadUserData();
        Static.mainBg = mainBg;
        SceneManager.LoadScene("MainMenu");
    }
}
