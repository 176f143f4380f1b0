/*
 * Base panel of the game menu. Awake hides the back button when it is not used and then
 * deactivates the panel, so each Menu starts hidden until GameMenuController shows it. The menu
 * button opens the modal menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Roshambo.Networking;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private Button MenuButton;
    [SerializeField]
    private Button BackButton;

    [SerializeField]
    private bool usesBackButton = true;
    [SerializeField]
    private TextMeshProUGUI title;


    void Awake() {
        if(!this.usesBackButton){
            BackButton.gameObject.SetActive(false); 
        }
        this.gameObject.SetActive(false);
    }

    public void OpenModalMenu() {
        Static.modal.ShowMenu();
    }
}
