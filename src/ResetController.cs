using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Holds the reset confirmation form fields; submitting only logs a warning.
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
        Debug.LogWarning("Submit Reset Confirmation (Not Implemented)");
    }
}
