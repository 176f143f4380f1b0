/*
 * Drives one shared modal window, which other code reaches through Static.modal, set in Start. It
 * can show a two-option prompt, a message with a single confirm button, the menu, the key output
 * window or a blockchain progress panel. Each Show method turns on its own parts and then the root
 * object. Close runs Hide, which turns every part off, closes the key window if it is open and
 * deactivates the object. ChooseOption only stores the pressed number in option.choice.
 */
using UnityEngine;
using TMPro;

using UnityEngine.UI;
public class Modal : MonoBehaviour
{
    [SerializeField] GameObject Prompt, Menu;
    [SerializeField] KeyOutputManager KeyOutput;
    [SerializeField] TextMeshProUGUI Header, Message;

    [SerializeField] Button optionButton1, optionButton2;
    [SerializeField] TextMeshProUGUI option1Text, option2Text;

    [SerializeField] BlockchainProcess blockchainProcess;
    [SerializeField] Button xOut, okay;
    [SerializeField] GameObject panel;
    [SerializeField] Canvas canvas;
    /// <summary>
    /// Default with two empty labels; each ShowOption call replaces it.
    /// </summary>
    public Option option = new Option(new string[2] { "", "" });

    public bool open;
    // Start is called before the first frame update
    void Start()
    {
        Static.modal = this;
        Close();
    }
    private void RevealPrompt()
    {
        // The canvas is bound to the scene's main camera; no camera is rendering at reveal time.
        canvas.worldCamera = Camera.main;
        Prompt.SetActive(true);
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Hide leaves xOut and open untouched; Close clears open before calling it.
    /// </summary>
    private void Hide()
    {
        optionButton1.gameObject.SetActive(false);
        optionButton2.gameObject.SetActive(false);
        okay.gameObject.SetActive(false);
        Prompt.SetActive(false);
        Menu.SetActive(false);
        blockchainProcess.gameObject.SetActive(false);
        if (KeyOutput.isOpen)
            KeyOutput.CloseWindow();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Hides the close button, leaving only the two option buttons. option.options needs at least
    /// two entries.
    /// </summary>
    public void ShowOption(string header, string message, Option option)
    {
        this.option = option;
        xOut.gameObject.SetActive(false);
        Header.text = header;
        Message.text = message;
        optionButton1.gameObject.SetActive(true);
        optionButton2.gameObject.SetActive(true);
        option1Text.text = option.options[0];
        option2Text.text = option.options[1];
        RevealPrompt();
    }
    /// <summary>
    /// Unlike the prompt paths, this sets neither open nor the canvas camera.
    /// </summary>
    public void ShowMenu()
    {
        xOut.gameObject.SetActive(true);
        gameObject.SetActive(true);
        Menu.SetActive(true);
    }
    public void ChooseOption(int num)
    {
        option.choice = num;
    }

    /// <summary>
    /// The okay button is relabelled through its child named text, which must exist and carry a
    /// TextMeshProUGUI, or the call throws.
    /// </summary>
    public void ShowMessage(string header, string message, string response)
    {
        open = true;
        xOut.gameObject.SetActive(true);
        okay.gameObject.SetActive(true);
        okay.transform.Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = response;
        Header.text = header;
        Message.text = message;
        RevealPrompt();
    }
    public void ShowMessage(string header, string message)
    {
        ShowMessage(header, message, Lang.Say("OK"));
    }
    public void ShowKeyOutput()
    {
        KeyOutput.ShowWindow();
    }
    /// <summary>
    /// Shows an empty message titled with the crypto_wallet text, then opens the key window.
    /// </summary>
    public void OpenKeyOutput()
    {
        ShowMessage(Lang.Say("crypto_wallet"), "");
        ShowKeyOutput();
    }

    /// <summary>
    /// The close button stays hidden while the process runs; EndBlockchainProcess stops it and
    /// closes the whole modal.
    /// </summary>
    public void ShowBlockchainProcess(string message)
    {
        open = true;
        xOut.gameObject.SetActive(false);
        gameObject.SetActive(true);
        blockchainProcess.gameObject.SetActive(true);
        blockchainProcess.StartProcess(message);
    }

    public void EndBlockchainProcess()
    {
        blockchainProcess.EndProcess();
        Close();
    }

    public void SetBlockchainProcessMessage(string message)
    {
        blockchainProcess.SetMessage(message);
    }

    public void Close()
    {
        open = false;
        Hide();
    }
}
