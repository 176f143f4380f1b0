/*
 * Runs a window that reveals the player's wallet keys once the password is entered again.
 * ShowWindow opens it at the password step. RevealPressed checks the password length and starts
 * Authenticate, which posts the email and the SHA-256 hash of the password to the sign-in
 * endpoint. Only a 201 response leads to ShowKeys, which shows the private key and wallet address
 * read-only. CloseWindow clears every field and hides the window, and ClickField copies a field's
 * text to the clipboard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Roshambo.Networking.API;

using TMPro;
public class KeyOutputManager : MonoBehaviour
{
    [SerializeField] TMP_InputField privateKey, publicKey;
    [SerializeField] GameObject authentication;
    [SerializeField] TMP_InputField password;
    [SerializeField] TextMeshProUGUI placeholder;

    [SerializeField] GameObject clipboardPrefab;
    [SerializeField] Canvas canvas;

    [SerializeField] GameObject keyoutContainer;
    public bool isOpen = false;

    /// <summary>
    /// Closing in Awake means the window starts hidden with empty fields until ShowWindow is
    /// called.
    /// </summary>
    private void Awake()
    {
        CloseWindow();
    }

    public void ShowWindow()
    {
        isOpen = true;
        gameObject.SetActive(true);
        authentication.SetActive(true);
        setHint();
        keyoutContainer.SetActive(false);
    }

    public void CloseWindow()
    {
        privateKey.text = "";
        publicKey.text = "";
        password.text = "";

        isOpen = false;
        gameObject.SetActive(false);
    }

    public void setHint()
    {
        placeholder.text = "PASSWORD FOR " + Static.username;
    }

    public void ShowKeys()
    {
        keyoutContainer.SetActive(true);
        authentication.SetActive(false);
        privateKey.text = Static.privateKey;
        publicKey.text = Static.walletAddress;
        privateKey.readOnly = true;
        publicKey.readOnly = true;
    }

    public void RevealPressed()
    {
        // Shorter input is cleared and the hint shows an error; no request is sent.
        if (password.text.Length >= RSBE.PASSWORD_MIN_LENGTH)
        {
            StartCoroutine(Authenticate(password.text));
            return;
        }
        password.text = "";
        placeholder.text = Lang.Say("password_length_error");
    }

    private IEnumerator Authenticate(string _password)
    {

        Dictionary<string, string> loginBody = new Dictionary<string, string>();
        loginBody["email"] = Static.email;
        loginBody["password"] = Hasher.Hash(_password);

        UnityWebRequest req = UnityWebRequest.Post(API.SIGNIN, new JSONObject(loginBody));
        // The typed password is cleared before sending, and the hint shows a wait message while
        // the request runs.
        password.text = "";
        placeholder.text = "Please Wait...";
        yield return req.SendWebRequest();

        // Network or HTTP errors, and any code other than 201, all give the same failure hint with
        // the username.
        if (req.isHttpError || req.isNetworkError)
        {
            password.text = "";
            placeholder.text = Lang.Say("password_fail") + Static.username;
            Debug.LogError("Web request failed at Signin");
        }
        else if (req.responseCode == 201)
        {
            ShowKeys();
        }
        else
        {
            password.text = "";
            placeholder.text = Lang.Say("password_fail") + Static.username;
            Debug.Log("Response " + req.responseCode);
        }
        yield return null;
    }

    public void ClickField(TMP_InputField field)
    {
        UTools.Clipboard = field.text;
        // The notice prefab is spawned as a child of the clicked field.
        Instantiate(clipboardPrefab, field.transform);
    }
}
