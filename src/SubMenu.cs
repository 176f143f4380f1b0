/*
 * Start-screen panel that hides itself in Awake. Display shows or hides the panel, and shows the
 * back icon only when the panel is shown and usesBackButton is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class SubMenu : MonoBehaviour
{
    [SerializeField]
    private UnityEvent onBackButton;
    [SerializeField]
    public bool usesBackButton = true;
    [SerializeField]
    private Button BackIcon;

    private void Awake() {
        Display(false);
    }

    public void Display(bool isDisplayed) {
        this.gameObject.SetActive(isDisplayed);
        ShowBackIcon(isDisplayed && usesBackButton);
    }
    private void ShowBackIcon(bool show) {
        BackIcon.gameObject.SetActive(show);
    }
}
