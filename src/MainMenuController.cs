/*
 * Runs the start screen's submenus. ShowMenu records the previous SubMenu, hides it and shows the
 * new one, so currentMenu must always be the visible one. Start opens Main, writes the version
 * text and shows quick login only when a password was saved. Registration questions use modal
 * Options whose choice is polled each frame: 0 means no answer yet, and 1 and 2 are the first and
 * second buttons. If a user is already stored on the device, the player must confirm twice before
 * that user's data is blanked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Roshambo.Blockchain;
using BestHTTP.SocketIO;
using Roshambo.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{

    [SerializeField]
    private GameObject MainMenu;
    [SerializeField]
    private GameMenuController GameMenu;
    [SerializeField]
    private GameObject LogRegWindow;
    [SerializeField]
    private GameObject Logo;
    [SerializeField]
    private SubMenu Main;
    [SerializeField]
    private SubMenu LoginMenu;
    [SerializeField]
    private SubMenu RegisterMenu;
    [SerializeField]
    private SubMenu CryptoRegMenu;
    [SerializeField]
    private Button Login;
    [SerializeField]
    private Button Register;
    [SerializeField]
    private Button LogRegWithCrytpo;
    [SerializeField]
    private GameObject QuickLoginButton;
    [SerializeField]
    private TextMeshProUGUI version;

    private SubMenu currentMenu;
    private SubMenu previousMenu;

    void Start()
    {
        currentMenu = Main;
        Main.Display(true);
        version.text = "Example Studio - Version " + string.Format("{0}.{1}.{2}", Static.MajorVersion, 
                                                                            Static.MinorVersion, 
                                                                            Static.Revision);
        QuickLoginButton.SetActive(Storage.SavePW);
    }

    /// <summary>
    /// Shows the blockchain progress modal for three seconds, then ends it.
    /// </summary>
    IEnumerator blockTest() {
        Static.modal.ShowBlockchainProcess("Testing");
        yield return new WaitForSeconds(3);
        Static.modal.EndBlockchainProcess();
    }

    internal void ShowRegistrationMenu()
    {
        ShowMenu(RegisterMenu);
    }

    /// <summary>
    /// If menu is already current, it is hidden and then shown again, so it ends up displayed.
    /// </summary>
    public void ShowMenu(SubMenu menu)
    {
        previousMenu = currentMenu;
        currentMenu = menu;
        previousMenu.Display(false);
        menu.Display(true);
    }

    public void HideMenu(SubMenu menu)
    {
        menu.Display(false);
    }

    public void showLogReg(bool display) 
    {
        Logo.SetActive(display);
        LogRegWindow.SetActive(display);
    }

    /// <summary>
    /// If user data is already stored, the replacement dialog runs first and passes existingWallet
    /// on. Otherwise an existing wallet goes straight to the crypto menu, and a new player chooses
    /// in askForWalletAndOpenReg.
    /// </summary>
    public void OpenRegistration(bool existingWallet) {
        if(Storage.UserDataExists()) {
            StartCoroutine(askToReplaceUser(existingWallet));
            return;
        }
        if(existingWallet) {
            ShowMenu(CryptoRegMenu);
        } else {
           StartCoroutine(askForWalletAndOpenReg());
        }
    }

    private IEnumerator askForWalletAndOpenReg() {
        var opt = new Option(new string[]{Lang.Say("EXISTING"),Lang.Say("CREATE NEW")});
        Static.modal.ShowOption(Lang.Say("REGISTRATION"), Lang.Say("new_or_existing_wallet"), opt);
        while(opt.choice == 0) {
            yield return null;
        } 
        // Choice 2 (CREATE NEW) opens the ordinary register menu, and choice 1 (EXISTING) opens
        // the crypto one.
        if(opt.choice == 2) {
            ShowRegistrationMenu();
        } else {
            ShowMenu(CryptoRegMenu);
        }
    }

    private IEnumerator askToReplaceUser(bool existingWallet) {
        var replaceUser = new Option(new string[]{"NO","YES"});
        Static.modal.ShowOption("Existing User: " + Static.username, "There is already a registered user on this device. Would you like to replace, " + Static.username +"?\n(You will be given a chance to record the wallet keys before replacing the account)", replaceUser);
        while(replaceUser.choice == 0){
            yield return null;
        }
        if(replaceUser.choice == 2) { 
            
            var areYouSure = new Option(new string[]{"Cancel","Delete From Device"});
            Static.modal.ShowOption("Keys Will Be Replaced", "", areYouSure);
            // The key output is shown with the second question, so the keys can be noted before
            // the stored account is blanked.
            Static.modal.ShowKeyOutput();
            while(areYouSure.choice == 0){
                yield return null;
            }
            // Choice 1 (Cancel) ends here and leaves the stored user data unchanged.
            if(areYouSure.choice == 1) { 
                yield break;
            }
            if(areYouSure.choice == 2) { 
                // Empty strings are saved over the user data; RegisterMenu creates a new wallet
                // only when walletAddress is empty (or null).
                Static.email = "";
                Static.username = "";
                Static.walletAddress = "";
                Static.privateKey = "";
                Storage.SaveUserData();
                if(existingWallet) {
                    ShowMenu(CryptoRegMenu);
                } else {
                StartCoroutine(askForWalletAndOpenReg());
                }
            }
        }
    }

    public void StartGameplay() {
        SceneManager.LoadScene("Gameplay");
    }

    public void QuickLogin() {
       // Uses Static.password, which LoginMenu sets when the player chooses to save it.
       StartCoroutine(ServerManager.automateLogin(Static.email, Static.password));
    }

}
