/*
 * Closes the modal when the tutorial scene wakes, and loads the game menu when Home is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialController : MonoBehaviour
{
    public void Awake() {
        Static.modal.Close();
    }

    public void HomePressed() {
        SceneManager.LoadScene("GameMenu");
    }
}
