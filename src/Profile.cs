/*
 * Shows the signed-in player's name, email, wallet address, stars and balance. Start writes the
 * stored values at once and starts coroutines for the balance and the stars. Those coroutines fill
 * in their text when their callbacks run, and until then the balance reads "Please wait...". The
 * other buttons move between scenes, copy the address, show the keys, or run test transfer,
 * signing and replenish calls.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using Roshambo.Blockchain;
using Roshambo.Networking;

public class Profile : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI username;
    [SerializeField]
    private TextMeshProUGUI email;
    [SerializeField]
    private TextMeshProUGUI stars;
    [SerializeField]
    private TMP_InputField pubAddress;
    [SerializeField]
    private TextMeshProUGUI balance;
    [SerializeField]
    private GameObject clipboardPrefab;

    void Start() {
        username.text = Static.username;
        email.text = Static.email;
        pubAddress.text = Static.walletAddress;
        balance.text = "Please wait...";
        getWalletBalance();
        StartCoroutine(ServerManager.CardsAndStars(()=>{
            stars.text = Static.playerData.stars.ToString();
        }));
    }

    private void getWalletBalance() {
        StartCoroutine(WalletManager.getAccountBalance(Static.walletAddress, (decimal bal)=>{
            balance.text = bal.ToString();
        }));
    }

    public void BackButton() {
        SceneManager.LoadScene("GameMenu");
    }

    public void MenuButton() {
        Static. modal.ShowMenu();
    }

    public void ViewKeys() {
        Static.modal.OpenKeyOutput();
    }

    public void ClickOnPublicKey() {
        UTools.Clipboard = pubAddress.text;
        Debug.Log("Copied pubkey");
        // Spawns the clipboard prefab at the origin as feedback that the address was copied.
        Instantiate(clipboardPrefab,new Vector3(0,0,0),Quaternion.identity);
    }

    public void TestTransfer() {
        var test = new TransferResult();
        StartCoroutine(TransferStars.Instance.StarTransaction(test,1));
    }

    public async void TestSigning() {
        await OfflineSigning.Transaction();
    }

    public void TestReplenish() {
        StartCoroutine(ServerManager.ReplenishRequest(()=>{
        }));
    }
}
