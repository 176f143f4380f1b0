/*
 * Switches between the game menu's panels and opens other scenes. Awake registers the controller
 * with ServerManager so static code can reach it. Only one Menu is shown at a time: ShowMenu hides
 * the tracked current menu before it shows the new one, so currentMenu must always be the visible
 * panel. Match actions run ServerManager coroutines and act in their callbacks. New and public
 * match requests first check that a card selection exists, and send the player to card selection
 * if it does not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BestHTTP.SocketIO;
using Roshambo.Networking;
using System;

public class GameMenuController : MonoBehaviour
{
    public MatchData nextMatch;

    private Menu currentMenu;

    [SerializeField]
    private Menu GameMode;
    [SerializeField]
    private Menu ActiveMatchesMenu;
    [SerializeField]
    private Menu MatchDetails;
    [SerializeField]
    private Menu MatchSelect;

    [SerializeField]
    private GameObject Counter;

    private ActiveMatchController activeMatchController;

    private Socket socket;

    /// <summary>
    /// currentMenu starts as GameMode, so the first ShowMenu call has a panel to hide.
    /// </summary>
    void Awake() {
        ServerManager.gameMenuController = this;
        socket = ServerManager.socket;
        currentMenu = GameMode;
    }

    void Start() {
        ShowGamemode();
        Static.mainBg.SetActive(true);
        ServerManager.GetMatchDetails();
        activeMatchController = ActiveMatchesMenu.GetComponent<ActiveMatchController>();
        DebugPanel.Watch("Next Card Selection Count", Static.playerData.nextCardSelection);
        DebugPanel.Watch("MouseCanDrag", Static.mouseCanDrag);
    }

    /// <summary>
    /// Waits one frame after loading the scene, so that the new scene's controller has registered
    /// itself in Awake before it is read here.
    /// </summary>
    public static IEnumerator LoadWithNewMatchMenu()
    {
        SceneManager.LoadScene("Gamemenu");
        yield return null;
        GameMenuController gameMenuController = ServerManager.gameMenuController;
        gameMenuController.ShowMenu(gameMenuController.MatchSelect);
    }
    
    public void ShowMenu(Menu menu)
    {
        currentMenu.gameObject.SetActive(false);
        menu.gameObject.SetActive(true);
        currentMenu = menu;
    }

    public void ShowGamemode()
    {
        this.Counter.SetActive(true);
        ShowMenu(GameMode);
    }

    public void OpenCardSelect() {
        SceneManager.LoadScene("CardSelect");
    }

    public void OpenProfile() {
        SceneManager.LoadScene("Profile");
    }

    public void OpenMarketPlace() {
        SceneManager.LoadScene("MarketPlace");
    }

    public void StartMatch() {
        // Fetches fresh data for Static.nextMatch by its id. The result is stored as the current
        // match before the gameplay scene loads.
        StartCoroutine(ServerManager.GetMatchData(Static.nextMatch.id, (MatchData nextMatch) => {
            Static.currentMatch = nextMatch;
            nextMatch = null;
            SceneManager.LoadScene("Gameplay");
        }));
    }


    public void OpenActiveMatches() {
        // The listing is reloaded and the panel shown only when the history update calls back. The
        // counter stays hidden on this panel until ShowGamemode shows it again.
        StartCoroutine(ServerManager.UpdateMatchHistory(() => {
            activeMatchController.LoadMatchListings();
            this.Counter.SetActive(false);
            ShowMenu(ActiveMatchesMenu);
        }));
    }

    public void NewMatchPressed() {
        checkForNextCards(Static.playerData.nextCardSelection, ()=>{
            ShowMenu(MatchSelect);
        });
    }

    public void PublicMatchPressed() {
        Debug.Log("Stars are: " + Static.playerData.stars);
        checkForNextCards(Static.playerData.nextCardSelection,() => {
            // The player needs 3 or more stars. With 2 stars no request is sent, and the message
            // appends the required 3 to the body text.
            int starsNeeded = 3;
            if(Static.playerData.stars >= starsNeeded)
            {
                JoinRandomMatch();
            }
            else{
                    Static.modal.ShowMessage(Lang.Say("not_enough_stars_header"),string.Format("{0}{1}", Lang.Say("not_enough_stars_body"), starsNeeded));
                }
        });
    }
    /// <summary>
    /// With an empty selection the action is skipped: a message is shown and the card selection
    /// scene loads instead.
    /// </summary>
    private void checkForNextCards(CardSelection selection, Action action) {
        if(selection.Count == 0) {
                Static.modal.ShowMessage(Lang.Say("no_cards_selected_header"), Lang.Say("no_cards_selected"));
                OpenCardSelect(); 
        } else {
            action();
        }
    }

    private void JoinRandomMatch()
    {
        var public_match_data = new Dictionary<string, string>() {
            {"jwt_token",Static.sessionToken},
            {"match_type","short"},
            {"publickey", Static.walletAddress},
            {"username", Static.username }
        };
        // The session token, match type, wallet address and username go as one dictionary in the
        // Public event. The active matches list opens right away, without waiting for a reply.
        socket.Emit("Public", new object[] { public_match_data });
        Debug.Log(string.Format("Request public match - Stars: {0}", Static.playerData.stars));
        OpenActiveMatches();
    }


}
