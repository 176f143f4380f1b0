/*
 * Handles sign-up. The form is validated, and a wallet is created on a background thread if no
 * address is stored. The user is then created on the server with the wallet address and the hashed
 * password, and on success the same data is used to sign in. The walletCreation thread is shared
 * by the back button, submission and a reset, which aborts it and makes a fresh, unstarted thread.
 * While a request runs the spinner replaces the register button, and each failure swaps them back.
 * After a successful sign-in the message stays for regisrtationSuccessMessageTime seconds before
 * the game menu loads.
 */
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using SimpleJSON;
using Roshambo.Blockchain;
using Roshambo.Networking;
using Roshambo.Networking.API;

public class RegisterMenu : MonoBehaviour
{
    [SerializeField]
    private MainMenuController mainMenuController;
    [SerializeField]
    private SubMenu mainMenu;
    [SerializeField]
    private TextMeshProUGUI validationMessage;
    [SerializeField]
    private float regisrtationSuccessMessageTime = 2f;
    [SerializeField]
    private TMP_InputField username;
    [SerializeField]
    private TMP_InputField email;
    [SerializeField]
    private TMP_InputField password;
    [SerializeField]
    private TMP_InputField passwordRepeat;
    [SerializeField]
    private Button registerButton;
    [SerializeField]
    private Spinner spinner;

    /// <summary>
    /// Created unstarted in Start. WaitForWalletAndRegister starts it with the password, and
    /// resetWalletCreation replaces it after an abort.
    /// </summary>
    private Thread walletCreation;

    private void Start()
    {
        walletCreation = new Thread(createWallet);
    }

    public void BackButtonPressed() {
        // A running wallet creation is aborted before the form is reset and the menu is left.
        if(walletCreation.IsAlive) {
            Debug.Log("Abort wallet creation");
            resetWalletCreation();
        }
        resetForm();
        mainMenuController.ShowMenu(mainMenu);
    }

    private void resetForm() {
        username.text = "";
        email.text = "";
        password.text = "";
        passwordRepeat.text = "";
        spinner.Stop();
        registerButton.gameObject.SetActive(true);
        ShowValidationMessage("");
    }

    /// <summary>
    /// The checks run in order, and the first one that fails sets the message: username of 3 or
    /// more characters, non-empty email, valid email format, minimum password length, matching
    /// repeat. For example, a username of "ab" shows the username error whatever the other fields
    /// hold.
    /// </summary>
    public void Register()
    {
        if(username.text.Length >= 3)
        {
            if (email.text.Length > 0)
            {
                if (UTools.IsValidEmail(email.text)) {
                    if (password.text.Length >= RSBE.PASSWORD_MIN_LENGTH)
                    {
                        if (password.text == passwordRepeat.text)
                        {
                            ShowValidationMessage("");
                            SubmitRegistration();
                        }
                        else {
                            ShowValidationMessage(Lang.Say("password_mismatch"));
                        }
                    } 
                    else
                    {
                        ShowValidationMessage(Lang.Say("password_length_error"));
                    }
                }
                else
                {
                    ShowValidationMessage(Lang.Say("email_invalid"));
                }
            }
            else
            {
                ShowValidationMessage(Lang.Say("email_empty"));
            }
        }
        else
        {
            ShowValidationMessage(Lang.Say("username_length_error"));
        }
    }

    private void SubmitRegistration()
    {
        registerButton.gameObject.SetActive(false);
        spinner.Spin();
        StartCoroutine(WaitForWalletAndRegister());
    }
    /// <summary>
    /// Runs off the main thread, so it must not touch Unity objects: the password is read before
    /// the thread starts and handed in. Aborting clears the partly created wallet values.
    /// </summary>
    private void createWallet(object walletPassword) {
        try  {
            WalletManager.CreateAccount((string)walletPassword);
        } catch(System.Threading.ThreadAbortException) {
            Static.walletAddress = null;
            Static.privateKey = null;
        }
        // Logged on both paths; after an abort the address has been set to null.
        Debug.Log("Wallet Creation addr: " + Static.walletAddress);
    }

    /// <summary>
    /// A started Thread cannot be started again, so a new one replaces the aborted one for the next
    /// submission.
    /// </summary>
    public void resetWalletCreation() {
        walletCreation.Abort();
        walletCreation = new Thread(createWallet);
    }

    private IEnumerator WaitForWalletAndRegister()
    {   
        // A thread still running from an earlier submission is aborted and replaced before the
        // address check.
        if(walletCreation.IsAlive) 
        {
            resetWalletCreation();
        }
        // A wallet is created when there is no address yet: empty, or null after an aborted
        // creation.
        if(string.IsNullOrEmpty(Static.walletAddress)) {
            // The password text is read here on the main thread and passed in through
            // Thread.Start(object).
            walletCreation.Start(password.text);
            ShowValidationMessage(Lang.Say("creating_wallet"));

            // WaitWhile checks once per frame, so the UI keeps running while the wallet is
            // created.
            yield return new WaitWhile(()=>walletCreation.IsAlive);
        }
        // This message is shown whether or not a wallet was created in this call.
        ShowValidationMessage(Lang.Say("reg_new_wallet_success"));
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["username"] = username.text.ToLower();
        data["email"] = email.text.ToLower();
        data["publickey"] = Static.walletAddress;
        data["password"] = Hasher.Hash(password.text);

        UnityWebRequest request = UnityWebRequest.Post(API.CREATE_USER, new JSONObject(data));

        yield return request.SendWebRequest();
        // The body is parsed before the status checks, so its message can be logged on every path.
        JSONNode jsonResponse = JSON.Parse(request.downloadHandler.text);
        Debug.Log("CreateUser response: " + request.responseCode + " : " + (string)jsonResponse["message"]);
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.LogError("Web request failed at Registration");
            ShowValidationMessage(Lang.Say("reg_failed_network"));
            spinner.Stop();
            registerButton.gameObject.SetActive(true);
        }
        else if(request.responseCode == 201)
        {
            Debug.Log("Response: " + jsonResponse["message"]);
            // A 201 counts as success only with this exact message; another message with status
            // 400 shows the server's text, and any other fails the registration.
            if (jsonResponse["message"] == "Signup Successful")
            {
                ShowValidationMessage(Lang.Say("reg_new_wallet_success"));
                Static.username = data["username"];
                Static.email = data["email"];
                Storage.SaveUserData();
                StartCoroutine(Login(data));
            }
            else if(jsonResponse["status"] == 400)
            {
                // On status 400 the server's own message is taken from the nested response object.
                ShowValidationMessage(jsonResponse["response"]["message"]);
                spinner.Stop();
                registerButton.gameObject.SetActive(true);
            }
            else
            {
                ShowValidationMessage(Lang.Say("reg_failed"));
                spinner.Stop();
                registerButton.gameObject.SetActive(true);
            }
        } else {
            ShowValidationMessage(Lang.Say("reg_failed"));
            spinner.Stop();
            registerButton.gameObject.SetActive(true);
        }
    }

    private IEnumerator Login(Dictionary<string,string> data) {
        
        // Posts the same dictionary the create request used, so the username and public key go
        // along with the email and the hashed password.
        UnityWebRequest request = UnityWebRequest.Post(API.SIGNIN, new JSONObject(data));
        yield return request.SendWebRequest();
        JSONNode jsonResponse = JSON.Parse(request.downloadHandler.text);
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.LogError("Web request failed at Signin");
            ShowValidationMessage(Lang.Say("login_failed"));
            spinner.Stop();
            LoginIssueAfterRegistration();
        }
        else if(request.responseCode == 201)
        {
            Static.sessionToken = request.downloadHandler.text;
            Static.email = data["email"];
            ShowValidationMessage(Lang.Say("login_success"));
            spinner.Stop();
            ServerManager.ConfirmSessionToken();
            // The pause comes after the session is confirmed, so the success message stays visible
            // before the scene changes.
            yield return new WaitForSeconds(regisrtationSuccessMessageTime);
            SceneManager.LoadScene("GameMenu");
        } else {
            ShowValidationMessage(Lang.Say("catchall_error"));
            Debug.Log("Response " + request.responseCode);
            spinner.Stop();
            LoginIssueAfterRegistration();
        }
        yield return null;
    }


    private void LoginIssueAfterRegistration() {
    }

    public void ShowValidationMessage(string msg){
        validationMessage.text = msg;
    }

}
