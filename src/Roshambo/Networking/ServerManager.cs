/*
 * Connects the client to the game server over a Socket.IO socket and several REST endpoints,
 * keeping results in the shared Static fields. After sign-in, ConfirmSessionToken registers every
 * socket handler and sends the token; the Connection reply loads the player, asks for server time
 * and requests a replenish. A new match runs through the star transfer, EnterMatch, the
 * start_match emit, the start_match_response handler and StartMatch, which opens the Gameplay
 * scene. Match lookups go through GetMatchDetails and the waitingForMatchesUpdate flag, which the
 * match_details handler clears. Round and move events are forwarded to GameplayManager.instance
 * and dropped while no gameplay is active.
 */
using BestHTTP.SocketIO;
using Newtonsoft.Json;
using Roshambo.Blockchain;
using Roshambo.Data.ClientSide;
using Roshambo.Data.ClientSide.Utils;
using Roshambo.Networking.API;
using Roshambo.Networking.Utils;
using Roshambo.Scripts.Gameplay;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Roshambo.Networking
{
    public partial class ServerManager
    {
        /// <summary>
        /// The one connection that every On and Emit here uses; handlers are attached to it right
        /// after Static.socketClient.SetUpSocket() runs, so it has to be set by then.
        /// </summary>
        public static Socket socket;
        public static GameMenuController gameMenuController;
        /// <summary>
        /// Set true by GetMatchDetails and cleared only by the match_details handler, after the
        /// history list is rebuilt. GetMatchData and UpdateMatchHistory spin on it, and since all
        /// requests share this one flag, the first reply releases every waiter at once.
        /// </summary>
        public static bool waitingForMatchesUpdate = false;
        /// <summary>
        /// Becomes true on the first Connection event so GameMenu is loaded once; later Connection
        /// events only reload the player. LogOut resets it so the next sign-in opens GameMenu
        /// again.
        /// </summary>
        static bool connected = false;

        public static void init()
        {

        }

        /// <summary>
        /// Handlers are registered before the token is sent on the handler event, so the Connection
        /// reply already has a listener. automateLogin calls this once sign-in returns the token.
        /// </summary>
        public static void ConfirmSessionToken()
        {
            SetUpSocketEvents();
            Debug.Log("Logged in, submiting JWT " + Static.sessionToken);
            socket.Emit("handler", Static.sessionToken);

        }

        public static void SetUpSocketEvents()
        {
            Static.socketClient.SetUpSocket();
            socket.On("Connection", (s, packet, args) =>
            {
                Debug.Log($"Connection: {packet}");
                // The Connection payload is the player record LoadPlayer reads: username, email,
                // stars, cards and usedCards.
                Dictionary<string, object> data = args[0] as Dictionary<string, object>;

                if (!connected)
                {
                    connected = true;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("GameMenu");
                }
                LoadPlayer(data);

                // The offset is filled in only when server_time_response arrives, so ServerTime
                // calls made before then use whatever offset was stored earlier.
                SetServerTimeOffset();

                // Every coroutine here runs on Static.routines, since a static class has no
                // MonoBehaviour of its own to start them.
                Static.routines.StartCoroutine(ReplenishRequest(() =>
                {
                    Debug.Log("Replenish request finished");
                }));
            });



            ServerManager.socket.On("Disconnect_response", (s, packet, args) =>
            {
                Debug.Log("Logoff event");
            });

            ServerManager.socket.On("match_details", (s, packet, args) =>
            {
                Debug.Log($"Match Details: {packet}");

                // A new list is built for each reply, so the history holds only the latest server
                // answer; entries whose id equals the null match's id are skipped.
                Static.MatchHistory = new List<MatchData>();
                List<object> details = args[0] as List<object>;
                foreach(var m in details)
                {
                    MatchData match = MatchData.FromDictionary(m as Dictionary<string, object>);
                    // The raw entry is kept as JSON text so GetMatchData can log exactly what the
                    // server sent.
                    match.json_string = JsonConvert.SerializeObject(m);

                    if (match.id == MatchData.nullMatch.id)
                        continue;

                    Static.MatchHistory.Add(match);
                }
                Debug.Log("Match History total: " + Static.MatchHistory.Count);
                // Cleared last, after the list is complete, so waiting coroutines never search a
                // half-filled history.
                waitingForMatchesUpdate = false;
            });

            ServerManager.socket.On("new_match_response", (s, packet, args) =>
            {
                Debug.Log($"New Match Response {packet} ");
                MatchData nextMatch = MatchData.FromDictionary( args[0] as Dictionary<string, object>);
                Static.nextMatch = nextMatch;

                // The match is not entered yet: sendStarsForNewMatch first transfers this player's
                // stake and calls EnterMatch only if that succeeds.
                Static.routines.StartCoroutine(sendStarsForNewMatch(nextMatch));
            });

            ServerManager.socket.On("start_match_response", (s, packet, args) =>
            {
                Debug.Log($"Start Match {packet}");

                var data = args[0] as Dictionary<string, object>;

                // The match is refetched to learn whether both players have joined. The reply's
                // username tells whose start it is: for this player's own start, the match opens
                // at once if both joined, otherwise a wait for the opponent begins; for the
                // opponent's start, the match opens if no gameplay is running, or the opponent is
                // loaded into the running gameplay.
                Static.routines.StartCoroutine(GetMatchData(
                     data["gameid"] as string, match =>
                     {
                         if (data["username"] as string == Static.username)
                         {
                             if (match.BothJoined)
                             {
                                 Static.modal.EndBlockchainProcess();
                                 StartMatch();
                             }
                             else
                             {
                                 Static.modal.ShowBlockchainProcess(Lang.Say("waiting_for_opponent"));
                                 // Polls the match until the opponent joins or the time limit
                                 // passes.
                                 Static.routines.StartCoroutine(ServerManager.WaitForOpponentTimeout());
                             }
                         }
                         else
                         {
                             if (Static.gameplay == null)
                             {
                                 Static.modal.EndBlockchainProcess();
                                 StartMatch();
                             }
                             else
                             {
                                 Static.gameplay.LoadOpponent();
                             }
                         }

                     }
                    ));
            });

            ServerManager.socket.On("leave_match_response", (s, packet, args) =>
            {
                Debug.Log($"Leave game{packet}");
            });

            ServerManager.socket.On("End_Game_response", (s, packet, args) =>
            {
                Debug.Log(packet);
                // A match quit from the active matches list: this game may not be in its gameplay.
                if (Static.gameplay != null)
                    Static.gameplay.Abort();
            });

            ServerManager.socket.On("server_time_response", (s, packet, args) =>
            {
                Debug.Log(packet);

                var data = args[0] as Dictionary<string, object>;

                // The offset is local UTC minus server time, so ServerTime subtracts it. For
                // example, a local clock 3 s ahead gives an offset of +3 s, and ServerTime then
                // returns local time minus 3 s.
                // The server's date is in UTC, so it is read as UTC, not converted to local time.
                Static.serverTimeOffset = DateTime.UtcNow - DateTime.Parse(data["date"] as string, null, System.Globalization.DateTimeStyles.AdjustToUniversal);

                Debug.Log($"Server time offset{Static.serverTimeOffset}");
            });



            ServerManager.socket.On("roundetails_response", (s, packet, args) =>
            {
                Debug.Log(packet);
                // Round details that arrive outside gameplay are logged and dropped.
                if (GameplayManager.instance == null)
                {
                    Debug.LogWarning("Round Details missed, gameplay not active");
                    return;
                }
                Dictionary<string, object> details = args[0] as Dictionary<string, object>;

                // player1 and player2 flag which slots have moved. A slot's move belongs to this
                // player when the slot number equals the local player's number: with a local
                // player number of 2, a P1 move goes to OPPONENT and a P2 move to PLAYER.
                if ((bool)details["player1"])
                {
                    Debug.Log("Player 1 has moved - pos " + details["P1_position"]);
                    // A position that can't be converted to an integer is logged and skipped; the
                    // other player's move is still handled.
                    try
                    {
                        int pos = Convert.ToInt32(details["P1_position"]);
                        GameplayManager.instance.setCurrentMove((GameplayManager.instance.player.data.number == 1) ? RSBE.SIDE.PLAYER : RSBE.SIDE.OPPONENT, pos);
                    }
                    catch 
                    {
                        Debug.LogError("Player 1 - invalid position data - needs to be integer");
                    }
                }

                if ((bool)details["player2"])
                {
                    Debug.Log("Player 2 has moved - pos " + details["P2_position"]);
                    try
                    {
                        int pos = Convert.ToInt32(details["P2_position"]);
                        GameplayManager.instance.setCurrentMove((GameplayManager.instance.player.data.number == 2) ? RSBE.SIDE.PLAYER : RSBE.SIDE.OPPONENT, pos);
                    }
                    catch
                    {
                        Debug.LogError("Player 2 - invalid position data - needs to be integer");
                    }
                }
            });


            ServerManager.socket.On("move_response", Static.callback((s, packet, args) =>
            {
                Debug.Log($"Move response {packet}" + "\ntime " + Time.time);
                var gm = GameplayManager.instance;
                if (gm == null)
                {
                    Debug.LogWarning("Move response missed, gameplay not active");
                    return;
                }
                // The server may answer with a plain string instead of a dictionary, so that case
                // is checked before the cast.
                if (args[0] as string == "You already made your move")
                {
                    Debug.LogWarning(Static.username + " has already moved this round ");
                    return;
                }
                Dictionary<string, object> details = args[0] as Dictionary<string, object>;

                // Only the opponent's move is applied from this reply; GetMatchUpdate runs after
                // any reply that gets this far.
                if (details["username"] as string == gm.opponent.data.username)
                {
                    gm.onMoveMade(RSBE.SIDE.OPPONENT, Convert.ToInt32(details["card_position"]));
                }

                gm.GetMatchUpdate();
            }));

            ServerManager.socket.On("round_results", (s, packet, args) =>
            {
                Debug.Log($"{packet}");
                if (GameplayManager.instance != null)
                    GameplayManager.instance.EndRound();
                else
                    Debug.LogWarning("round result missed, gameplay not active");
            });
        }

        /// <summary>
        /// Transfers this player's stake for the match, showing a blocking process modal while
        /// StarTransaction runs on its own coroutine and writes into the shared result object.
        /// </summary>
        static IEnumerator sendStarsForNewMatch(MatchData match)
        {
            

            // This player's stake for the match is sent as a star transfer; EnterMatch runs only
            // once it succeeded.
            TransferResult result = new TransferResult();
            Static.routines.StartCoroutine(TransferStars.Instance.StarTransaction(result, match.getStars(RSBE.SIDE.PLAYER)));

            Static.modal.ShowBlockchainProcess(Lang.Say("star_transfer_message"));

            // Yields each frame while the result is still unset or PENDING. A final value other
            // than SUCCESS or FAILURE closes the modal and takes neither branch below.
            while (result.value == default(TRANSFER_RESULT) || result.value == TRANSFER_RESULT.PENDING)
            {
                yield return null;
            }
            Static.modal.EndBlockchainProcess();

            Debug.Log("RESULT " + result.value);
            if (result.value == TRANSFER_RESULT.SUCCESS)
            {
                Static.nextMatch = match;
                ServerManager.EnterMatch(match.id);
            }

            if (result.value == TRANSFER_RESULT.FAILURE)
            {
                Static.modal.ShowMessage(Lang.Say("star_transfer_fail_header"), Lang.Say("star_transfer_fail_body"));
            }
        }

        /// <summary>
        /// Polls the next match every 0.5 s for up to 8 s, which is 16 polls, stopping early once
        /// both players have joined. Each poll starts a GetMatchData without waiting for the
        /// previous one, and whichever reply arrives replaces Static.nextMatch.
        /// </summary>
        public static IEnumerator WaitForOpponentTimeout()
        {
            float refreshDataRate = 0.5f;
            float waitForOpponentTimeLimit = 8f;
            float wait = 0;

            while (wait < waitForOpponentTimeLimit)
            {
                if(Static.nextMatch.BothJoined)
                {
                    Static.modal.EndBlockchainProcess();
                    yield break;
                }

                Static.routines.StartCoroutine(ServerManager.GetMatchData((Static.nextMatch.id), (MatchData matchData) => {
                    Debug.Log($"Match Retrieved: {matchData}");
                    Static.nextMatch = matchData;
                }));

                yield return new WaitForSeconds(refreshDataRate);
                wait += refreshDataRate;
            }

            Static.modal.EndBlockchainProcess();

            // Checked once more because a reply from the last poll may have arrived during the
            // final wait.
            if(!Static.nextMatch.BothJoined)
            {
                Option opt = new Option(new string[] { Lang.Say("RETRY"), Lang.Say("CANCEL") });
                Static.modal.ShowOption(Lang.Say("no_opponent_header"), Lang.Say("no_opponent_body"), opt);

                // Blocks until a choice is made. RETRY waits for the opponent again; CANCEL leaves
                // the match in the active matches list.
                while (opt.choice == 0)
                {
                    yield return null;
                }
                // A choice of 1, the first option, reopens the waiting modal and starts a fresh
                // timeout; any other choice ends the coroutine here.
                if (opt.choice == 1)
                {
                    Static.modal.Close();
                    Static.modal.ShowBlockchainProcess(Lang.Say("waiting_for_opponent"));
                    Static.routines.StartCoroutine(ServerManager.WaitForOpponentTimeout());
                }
            }
        }

        /// <summary>
        /// Refetches the match so Static.nextMatch holds the server's current state, then sends
        /// start_match with the card selection for it.
        /// </summary>
        public static void EnterMatch(string matchid)
        {
             Static.routines.StartCoroutine(ServerManager.GetMatchData(matchid, (MatchData match) => {

                Static.nextMatch = match;

                Debug.Log("Get Match Data on EnterMatch: " + match);
                Static.modal.EndBlockchainProcess();

                var _cardSelectionsByMatchID = Static.playerData.CardSelectionsByMatchID;
                // A selection stored for this match id wins; otherwise the player's next card
                // selection is used.
                var selection = _cardSelectionsByMatchID.ContainsKey(matchid) ?
                                _cardSelectionsByMatchID[matchid]
                                : Static.playerData.nextCardSelection;

                EmitStartMatch(match, selection);

            }));

        }

        /// <summary>
        /// Refetches the match by the id in Static.nextMatch, stores it as the current match and
        /// only then loads the Gameplay scene.
        /// </summary>
        public static void StartMatch()
        {
            // switch to gameplay scene
            Static.routines.StartCoroutine(ServerManager.GetMatchData(Static.nextMatch.id, (MatchData nextMatch) => {
                Static.currentMatch = nextMatch;
                nextMatch = null;
                UnityEngine.SceneManagement.SceneManager.LoadScene("Gameplay");
            }));
        }

        internal static void EmitStartMatch(MatchData match, CardSelection selection)
        {

            // Each selection position becomes one character, '1' when chosen and '0' when not; a
            // position array of true, false, true is sent as "101".
            StringBuilder posArray = new StringBuilder();
            foreach (bool pos in selection.ToPositionArray())
            {
                posArray.Append(pos ? "1" : "0");
            }
            Debug.Log($"Pos Array {posArray}");

            var data = new Dictionary<string, string>()
            {
                { "jwt_token", Static.sessionToken },
                { "match_type", RSBE.MatchTypeToString(match.type) },
                { "username", Static.username },
                { "gameid", match.id },
                { "card_pos_array", posArray.ToString() }

            };
            ServerManager.socket.Emit("start_match", data);
        }
        public static void RefreshUserdata()
        {
            Static.routines.StartCoroutine(refreshUserData(() => {
                Debug.Log("Refresh User Data finished");
            }));
        }

        /// <summary>
        /// Fetches the user record over REST and loads it with LoadPlayer on a 200 reply; the
        /// callback runs after every outcome, failures included.
        /// </summary>
        static IEnumerator refreshUserData(Action callback)
        {
            UnityWebRequest req = UnityWebRequest.Get(API.API.USER_DATA);

            yield return req.SendWebRequest();


            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("User Data REST request failed");
            }
            else if (req.responseCode == 200)
            {
                string s = req.downloadHandler.text;
                Debug.Log("User Data JSON: " + s);
                // LoadPlayer casts nested values to Dictionary<string, object> and List<object>,
                // so the deserialized body goes through deepParse before it is handed over.
                LoadPlayer(deepParse(JsonConvert.DeserializeObject<Dictionary<string, object>>(s)));


                SimpleJSON.JSONNode result = SimpleJSON.JSON.Parse(req.downloadHandler.text);
                Debug.Log("User Data Request Success : 200 => " + result);

            }
            else
            {
                Debug.Log("Response " + req.responseCode);
            }
            callback();
        }

        /// <summary>
        /// Posts the session token and wallet address as form fields; only 201 counts as success,
        /// and the callback runs after every outcome.
        /// </summary>
        public static IEnumerator ReplenishRequest(Action callback)
        {
            var postData = new Dictionary<string, string>()
            {
                { "jwt_token", Static.sessionToken },
                { "publickey", Static.walletAddress }
                
            };
            UnityWebRequest req = UnityWebRequest.Post(API.API.REPLENISH, postData);
            yield return req.SendWebRequest();

            if (req.isHttpError)
            {
                Debug.LogError("Replenish REST request failed (http error)");
            }
            else if (req.isNetworkError)
            {
                Debug.LogError("Replenish REST request failed (network error)");
            }
            else if (req.responseCode == 201)
            {

                Debug.Log("Replensih Request : 201 => " + req.downloadHandler.text);

            }
            else
            {
                Debug.Log("Replenish Response " + req.responseCode);
            }
            callback();
        }


        /// <summary>
        /// The email goes both at the end of the URL and as a form field. On 201 it is stored in
        /// Static.resetEmail for the later reset confirmation.
        /// </summary>
        public static IEnumerator PasswordForgotRequest(string email, Action callback)
        {
            var postData = new Dictionary<string, string>()
            {
                { "email", email }
            };
            UnityWebRequest req = UnityWebRequest.Post(API.API.FORGOT_PASSWORD + email, postData);

            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Password Forgot Request failed");
            }
            else
            if (req.responseCode == 201)
            {
                SimpleJSON.JSONNode result = SimpleJSON.JSON.Parse(req.downloadHandler.text);
                Static.resetEmail = email;
                Debug.Log("Password Forgot Request : 201 :)");
            }
            else
            {
                Debug.Log("Password Request Response " + req.responseCode);
            }
            callback();
            yield return null;
        }

        /// <summary>
        /// The callback receives true only for a 201 reply, and false for any failure or other
        /// status.
        /// </summary>
        public static IEnumerator PasswordResetConfirmation(string email, string code, string newPassword, Action<bool> callback)
        {
            var postData = new Dictionary<string, string>()
            {
                { "key", code },
                { "newPass", newPassword },
                { "email", email }
            };


            // The reset data travels in request headers of a DELETE request; the postData
            // dictionary built above is not sent. A DELETE request has no download handler of its
            // own, so one is set to read the answer.
            UnityWebRequest req = UnityWebRequest.Delete(API.API.RESET_PASSWORD);
            req.downloadHandler = new DownloadHandlerBuffer();
            req.SetRequestHeader("key", code);
            req.SetRequestHeader("newPass", newPassword);
            req.SetRequestHeader("email", email);

            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Password Reset Request failed");
            }
            else
            if (req.responseCode == 201)
            {
                SimpleJSON.JSONNode result = SimpleJSON.JSON.Parse(req.downloadHandler.text);
                Debug.Log("Password Reset Request : 201");
            }
            else
            {
                Debug.Log("Response " + req.responseCode);
            }

            callback(req.responseCode == 201);
            yield return null;
        }

        /// <summary>
        /// Asks for the short match list; the reply comes back through the match_details handler,
        /// which fills Static.MatchHistory and clears the waiting flag.
        /// </summary>
        internal static void GetMatchDetails()
        {
            ServerManager.waitingForMatchesUpdate = true;
            var data = new Dictionary<string, string>()
            {
                { "jwt_token", Static.sessionToken },
                { "match_type", "short" },
                { "publickey", Static.walletAddress },
                { "username", Static.username }
            };
            ServerManager.socket.Emit("fetch_match_details", data);
        }

        /// <summary>
        /// Refreshes the match history and runs the callback once the match_details reply has been
        /// handled.
        /// </summary>
        public static IEnumerator UpdateMatchHistory(Action callback)
        {
            GetMatchDetails();

            while (ServerManager.waitingForMatchesUpdate)
            {
                yield return null;
            }

            callback();
        }

        /// <summary>
        /// Each lookup fetches the whole match list and searches it by id. When no entry matches,
        /// the callback gets MatchData.nullMatch rather than null, so callers always receive a
        /// match object.
        /// </summary>
        public static IEnumerator GetMatchData(string matchID, Action<MatchData> callback)
        {
            waitingForMatchesUpdate = true;
            ServerManager.GetMatchDetails();

            while (ServerManager.waitingForMatchesUpdate)
            {
                yield return null;
            }

            foreach (var m in Static.MatchHistory)
            {
                if (m.id == matchID)
                {
                    Debug.Log("Retrieved Match " + m.id + " - " + m.json_string);
                    callback(m);
                    yield break;
                }
            }
            Debug.LogWarning(matchID + " not found at GetMatchData");
            callback(MatchData.nullMatch);
            yield return null;
        }

        /// <summary>
        /// Builds the player's card stock from a server record. An entry is skipped when its
        /// position is in usedCards or already in CardSelection.SelectedCards: if a type lists
        /// positions 0 and 3 and usedCards holds 3, only position 0 becomes a card. The result is
        /// stored in Static.playerData and saved.
        /// </summary>
        public static void LoadPlayer(Dictionary<string, object> data)
        {
            // An existing PlayerData of the same user is reused and its stock reset, so references
            // held elsewhere stay valid across reloads; another user gets a new one.
            PlayerData newData = Static.playerData == null || Static.playerData.username != data["username"] as string ? new PlayerData(data["username"] as string) : Static.playerData;

            Static.username = data["username"] as string;
            Static.email = data["email"] as string;

            newData.stars = Convert.ToInt32(data["stars"]);
            // The stock is emptied before cards are added, so each call rebuilds it from the
            // record instead of adding to what was there.
            newData.resetStock();

            var cards = data["cards"] as Dictionary<string, object>;
            var usedCards = data["usedCards"] as List<object>;
            foreach (var cardTypeString in RSBE.CardStringTypes)
            {
                var posList = cards[cardTypeString] as List<object>;
                foreach (var pos in posList)
                {

                    int pos_int = int.Parse(pos.ToString());
                    if (usedCards.Contains(pos) || CardSelection.SelectedCards.Contains(pos_int) )
                        continue;
                    
                    RSBE.TYPE type = RSBE.NameToType(cardTypeString);
                    CardData card = new CardData(pos_int, type, newData.username);
                    newData.AddCard(card);
                }
            }
            Static.playerData = newData;
            DebugPanel.Watch("player", newData);
            Storage.SaveUserData();
        }

        /// <summary>
        /// Returns the server's clock in UTC by removing the offset set in server_time_response.
        /// </summary>
        public static DateTime ServerTime()
        {
            return DateTime.UtcNow - Static.serverTimeOffset;
        }

        public static void SetServerTimeOffset()
        {
            var data = new Dictionary<string, string>()
            {
                { "jwt_token", Static.sessionToken }
            };

            ServerManager.socket.Emit("server_time", data);
        }

        /// <summary>
        /// Reads stars and cards from a REST reply and assigns the SimpleJSON nodes to the player
        /// data through their conversions, so Static.playerData must already exist. The callback
        /// runs after every outcome.
        /// </summary>
        public static IEnumerator CardsAndStars(Action callback)
        {
            UnityWebRequest req = UnityWebRequest.Get(API.API.CardsAndStars());
            yield return req.SendWebRequest();
            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Stars and Cards failed");
            }
            else
            if (req.responseCode == 200)
            {
                Debug.Log("Stars and Cards " + req.downloadHandler.text);
                SimpleJSON.JSONNode result = SimpleJSON.JSON.Parse(req.downloadHandler.text);

                Static.playerData.stars = result["stars"];
                Static.playerData.cards = result["cards"];
            }


            else
            {
                Debug.Log("Response " + req.responseCode);
            }

            callback();
            yield return null;
        }


        /// <summary>
        /// The email is lowercased and the password hashed before posting. On 201 the body is the
        /// session token, which goes straight to ConfirmSessionToken to open the socket session;
        /// other outcomes are only logged.
        /// </summary>
        public static IEnumerator automateLogin(string email, string password)
        {
            var postData = new Dictionary<string, string>()
            {
                ["email"] = email.ToLower(),
                ["password"] = Hasher.Hash(password)
            };

            var req = UnityWebRequest.Post(API.API.SIGNIN, new JSONObject(postData));


            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Web request failed at Sign-in - automateLogin");
            }
            else
            if (req.responseCode == 201)
            {
                Static.sessionToken = req.downloadHandler.text;

                ConfirmSessionToken();
            }
            else
            {
                Debug.Log("Response " + req.responseCode);
            }
            yield return null;
        }

        /// <summary>
        /// The token is put in the payload before it is cleared, so the logoff event still carries
        /// it; connected is reset so the next Connection opens GameMenu again.
        /// </summary>
        public static void LogOut()
        {
            var data = new Dictionary<string, string>()
            {
                { "jwt_token", Static.sessionToken },

            };
            Static.sessionToken = "";
            connected = false;
            ServerManager.socket.Emit("logoff", data);
        }

        public static void UpdateCardStock()
        {
        }

        public static int GetPlayerStockCount(RSBE.TYPE type)
        {
            return Static.playerData.stock[type].Count();
        }

        /// <summary>
        /// Uses Static.currentMatch, which StartMatch sets, so this belongs to a match in progress.
        /// </summary>
        public static void EmitActiveRooms()
        {
            var data = new Dictionary<string, string>()
            {
                { "gameid",  Static.currentMatch.id }
            };

            ServerManager.socket.Emit("activerooms", data);
        }

        /// <summary>Leaves a match to come back to; with "End_Game" it quits the match, as the match screen's quit does.</summary>
        internal static void LeaveMatch(string gameid, string leaveEvent = "leave_match")
        {
            var data = new Dictionary<string, string>()
            {
                { "jwt_token", Static.sessionToken },
                { "publickey", Static.walletAddress },
                { "username", Static.username },
                { "gameid", gameid}
            };

            ServerManager.socket.Emit(leaveEvent, data);
        }
    }
}
