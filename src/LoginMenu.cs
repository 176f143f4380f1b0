/*
 * Runs the email-and-password sign-in form and the password reset request. LoginPressed validates
 * the fields. SubmitLogin then hides the button, starts the spinner and runs RequestLogin.
 * RequestLogin asks whether to save the password, posts the email and the hashed password, and on
 * status 201 keeps the response as the session token before handing over to ServerManager. Every
 * failure stops the spinner and brings the button back. A reset checks the email and asks for
 * confirmation in a modal before it asks the server to send a reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using Roshambo.Networking;
using Roshambo.Networking.API;

public class LoginMenu : MonoBehaviour
{
    [SerializeField]
    private MainMenuController mainMenuController;
    [SerializeField]
    private TextMeshProUGUI validationMessage;
    [SerializeField]
    private float SuccessMsgTime = 2f;
    [SerializeField]
    private TMP_InputField username;
    [SerializeField]
    private TMP_InputField email;
    [SerializeField]
    private TMP_InputField password;
    [SerializeField]
    private Button loginButton;
    [SerializeField]
    private Spinner spinner;
    [SerializeField]
    private Button resetButton;

    /// <summary>
    /// A stored email fills the field in. Without one, the reset button stays hidden until
    /// InputTextChange shows it.
    /// </summary>
    void Start() {
        if(Static.email != null) {
            email.text = Static.email;
        } else {
            resetButton.gameObject.SetActive(false);
        }

    }

    public void LoginPressed() {
        // An email of three characters or fewer is rejected before the format check, using the
        // username length message.
        if(email.text.Length <= 3) {
            ShowValidationMessage(Lang.Say("username_length_error"));
            return;
        } else if (!UTools.IsValidEmail(email.text)) {
            ShowValidationMessage(Lang.Say("email_invalid"));
            return;
        } else if (password.text.Length < RSBE.PASSWORD_MIN_LENGTH) {
            ShowValidationMessage(Lang.Say("password_length_error"));
            return;
        }
        ShowValidationMessage("");
        SubmitLogin();
    }

    private void SubmitLogin() {
        loginButton.gameObject.SetActive(false);
        spinner.Spin();
        StartCoroutine(RequestLogin());
    }

    private IEnumerator RequestLogin(){
        Dictionary<string, string> data = new Dictionary<string, string>();
        // The email is sent in lower case, and on success this lower-case form is the one stored
        // in Static.email.
        data["email"] = email.text.ToLower();
        data["password"] = Hasher.Hash(password.text);
        // opt.choice stays 0 until a button is picked, and the loop polls it each frame. Choice 1
        // (save) stores the plain password in Static and sets Storage.SavePW, which the main menu
        // reads to show quick login.
        var opt = new Option(new string[]{ Lang.Say("SAVE"), Lang.Say("DONT SAVE")});
        Static.modal.ShowOption(Lang.Say("Save Password"),Lang.Say("save_pw_body"),opt);
        while(opt.choice == 0){
            yield return null;
        }
        if(opt.choice == 1){
            Storage.SavePW = true;
            Static.password = password.text;
        } else {
            Storage.SavePW = false;
        }
        // A reply with no HTTP or network error but a status other than 201 falls through to the
        // catch-all message.
        UnityWebRequest request = UnityWebRequest.Post(API.SIGNIN, new JSONObject(data));
        yield return request.SendWebRequest();
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.LogError("Web request failed at Signin, Response Code: " + request.responseCode);
            ShowValidationMessage(Lang.Say("login_failed"));
            spinner.Stop();
            loginButton.gameObject.SetActive(true);
        }
        else if(request.responseCode == 201)
        {
            // The whole response body is kept as the session token.
            Static.sessionToken = request.downloadHandler.text;
            Static.email = data["email"];
            Debug.Log("Login good");
            ShowValidationMessage(Lang.Say("login_success"));
            spinner.Stop();
            ServerManager.ConfirmSessionToken();
        } else {
            ShowValidationMessage(Lang.Say("catchall_error"));
            Debug.Log("Response " + request.responseCode);
            spinner.Stop();
            loginButton.gameObject.SetActive(true);
        }
        yield return null;
    }

    public void resetForm() {
        username.text = "";
        email.text = "";
        password.text = "";
        spinner.Stop();
        loginButton.gameObject.SetActive(true);
        ShowValidationMessage("");
    }

    public void ShowValidationMessage(string msg){
        validationMessage.text = msg;
    }

    /// <summary>
    /// Shown only while the password field is empty and the email field is not, so a reset is
    /// offered in place of a sign-in.
    /// </summary>
    public void ShowResetButton(bool showing){
        resetButton.gameObject.SetActive(showing);
    }

    public void InputTextChange() {
        ShowResetButton(password.text == "" && email.text != "");
    }

    public void ResetPressed() {

        if(!UTools.IsValidEmail(email.text)) {
            ShowValidationMessage(Lang.Say("email_invalid"));
            return;
        }
        StartCoroutine(ConfirmReset());
    }

    /// <summary>
    /// Choice 1 is Cancel and 2 is Reset. The request runs as its own coroutine, and the
    /// confirmation message appears only when its callback runs.
    /// </summary>
    public IEnumerator ConfirmReset() {
        Option confirmation = new Option(new string[]{Lang.Say("Cancel"),Lang.Say("Reset")});
        Static.modal.ShowOption(Lang.Say("reset_header"), Lang.Say("reset_message")+email.text, confirmation);  
        while(confirmation.choice == 0) {
            yield return null;
        }
        if(confirmation.choice == 1) {
            yield break;
        } else if (confirmation.choice == 2) {
            StartCoroutine(ServerManager.PasswordForgotRequest(email.text, () => {
                Static.modal.ShowMessage(Lang.Say("reset_header"),Lang.Say("reset_confirmation"));
            }));
        }
    }

}
