using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Roshambo.Networking;

/// <summary>
/// Reset confirmation form: sends the mailed code and the new password for the email the code was
/// requested for (else the stored one).
/// </summary>
public class ResetController : MonoBehaviour
{
    [SerializeField]
    private Button submit;
    [SerializeField]
    private TMP_InputField verifyCode;
    [SerializeField]
    private TMP_InputField newPassword;
    [SerializeField]
    private TMP_InputField passwordRepeat;
    [SerializeField]
    private TextMeshProUGUI validationMessage;
    [SerializeField]
    private Spinner spinner;

    public void submitPressed() {
        // The same password checks as registration; the password is hashed as signin expects.
        if (verifyCode.text == "") {
            validationMessage.text = Lang.Say("reset_code_empty");
        } else if (newPassword.text.Length < RSBE.PASSWORD_MIN_LENGTH) {
            validationMessage.text = Lang.Say("password_length_error");
        } else if (newPassword.text != passwordRepeat.text) {
            validationMessage.text = Lang.Say("password_mismatch");
        } else {
            validationMessage.text = "";
            submit.gameObject.SetActive(false);
            spinner.Spin();
            StartCoroutine(ServerManager.PasswordResetConfirmation(Static.resetEmail ?? Static.email, verifyCode.text, Hasher.Hash(newPassword.text), (bool reset) => {
                spinner.Stop();
                submit.gameObject.SetActive(true);
                validationMessage.text = Lang.Say(reset ? "reset_success" : "reset_failed");
            }));
        }
    }
}
