/*
 * Handles the menu buttons: logging out through ServerManager, closing the modal and loading the
 * MainMenu scene, or loading the Tutorial scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Roshambo.Networking;
public class ModalMenu : MonoBehaviour
{
    [SerializeField] Modal modalWindow;

    // Start is called before the first frame update
    void Start() { }
    public void LogOutPressed()
    {
        ServerManager.LogOut();
        modalWindow.Close();
        SceneManager.LoadScene("MainMenu");
    }

    public void TutorialPressed()
    {
        SceneManager.LoadScene("Tutorial");
    }
}
