/*
 * Shows the stored result text when the scene starts; Exit goes back to the game menu.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class ResultController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI ResultText;

    void Start()
    {
        ResultText.text = Static.result;
    }

    public void Exit() {
        SceneManager.LoadScene("GameMenu");
    }
}
