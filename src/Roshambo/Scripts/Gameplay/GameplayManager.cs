/*
 * Runs one match scene. Awake builds both GamePlayers from Static.currentMatch, loads the player
 * and opponent card grids, and starts a countdown clock driven by server time. Moves reach
 * onMoveMade, and setCurrentMove restores moves already made; once both sides have placed,
 * EndRound refreshes the match from the server, reveals the opponent's card and shows the result.
 * nextRoundRoutine then restarts the clock, waits four seconds, burns the played cards, and either
 * begins the next round or loads the Result scene. State shared across these steps lives in match,
 * startTime, endTime, status, playerCard, opponentCard and Static fields.
 */
using Roshambo.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

namespace Roshambo.Scripts.Gameplay
{
    
    public class GameplayManager : MonoBehaviour
    {
        [SerializeField] private CardGrid playerGrid;
        [SerializeField] private CardGrid opponentGrid;
        [SerializeField] private GameObject playerPlace;
        [SerializeField] private GameObject opponentPlace;
        [SerializeField] private StarArc playerStarArc;
        [SerializeField] private StarArc opponentStarArc;
        public Card playerCard;
        public Card opponentCard;

        [SerializeField] private Counter counter;
        [SerializeField] private TextMeshProUGUI countdownClock;
        [SerializeField] private GameMessage gameMessage;
        [SerializeField] private AIOpponent AI;

        [SerializeField] private TextMeshProUGUI PlayerName;
        [SerializeField] private TextMeshProUGUI OpponentName;
        [SerializeField] private TextMeshProUGUI RoundText;
        private Coroutine countdown;

        public GamePlayer player { get; private set; }
        public GamePlayer opponent { get; private set; }
        /// <summary>
        /// Seconds left by the server clock; it goes negative once endTime has passed.
        /// </summary>
        public double remainingTime => (endTime - ServerManager.ServerTime()).TotalSeconds;
        /// <summary>
        /// Equals roundLength + BUFFER_TIME as they stood when the times were last set, e.g. 60 + 5
        /// = 65.
        /// </summary>
        public double startInSeconds => (endTime - startTime).TotalSeconds;
        public MatchData match { get; private set; }

        private DateTime startTime;
        private DateTime endTime;

        private const int BUFFER_TIME = 5; // +5 seconds on top of round length

        /// <summary>
        /// Local round state; EndRound reads it so a round ends only once, while the countdown loop
        /// reads match.status instead.
        /// </summary>
        private RSBE.MATCH_STATUS status;

        /// <summary>
        /// Set by GetMatchUpdate and cleared in its callback; endRoundRoutine waits on it.
        /// </summary>
        private bool waitingForMatchUpdate;

        public static GameplayManager instance;

        void Awake()
        {
            // Setting up in Awake means the grids, players and clock exist before any Start method
            // in the scene runs.
            instance = this;
            Static.mainBg.SetActive(false);
            DebugPanel.Watch("CurrentMatch", Static.currentMatch);
            // Static.currentMatch must be set before this scene loads.
            SetUpMatch(Static.currentMatch);
        }

        void OnDestroy()
        {
            instance = null;
            ClearGameplay();
            // A card placed this round stopped dragging; card select needs it back after the match.
            Static.mouseCanDrag = true;
        }

        void Start()
        {
            Static.gameplay = this;
            EnterMatch();
            Static.currentMatch.RoundsTest();
        }

        void ClearGameplay()
        {
            Static.gameplay = null;
        }

        void Update()
        {
        }

        public void SetUpMatch(MatchData match)
        {
            Debug.Log("Last Move " + Storage.getLastMove(match.id));

            this.match = match; //This info came from mutiple server calls
            Static.playerGrid = playerGrid;
            Static.opponentGrid = opponentGrid;
            updateRoundText();

            // The times must be set before remainingTime is read just below.
            SetRoundTimes();
            if (remainingTime <= 0) Debug.LogWarning("This round should have ended by now");


            player = new GamePlayer(Static.playerData, RSBE.SIDE.PLAYER);
            opponent = new GamePlayer(new PlayerData(match.GetOpponentName()), RSBE.SIDE.OPPONENT);

            // gm must be set before any place call, since the player's place reports back through
            // it.
            player.gm = opponent.gm = this;

            player.data.number = match.clientRole;
            // Roles are 1 and 2: a client role of 1 gives the opponent 2, and any other role gives
            // the opponent 1.
            opponent.data.number = match.clientRole == 1 ? 2 : 1;

            // The player's selection must be set before LoadOpponent and before
            // playerGrid.loadCards, which reads it.
            setUpCardSelection();
            LoadOpponent();
            playerGrid.loadCards();
            SetStars();

            PlayerName.text = player.data.username;
            OpponentName.text = opponent.data.username;

            Static.mouseCanDrag = true;
            GetRoundUpdate();

            // Stays SETUP until Start calls EnterMatch.
            status = RSBE.MATCH_STATUS.SETUP;


            // The handle is kept so nextRoundRoutine can stop this clock before starting a new
            // one.
            countdown = StartCoroutine(CountdownClockRoutine());
        }

        private void EnterMatch()
        {
            status = RSBE.MATCH_STATUS.ACTIVE;
        }

        void setUpCardSelection()
        {
            Debug.Log("Set up selection for " + match.id);
            var selectionDictionary = Static.playerData.CardSelectionsByMatchID;
            // A stored selection for this match is reused; otherwise the next cards are assigned
            // to it, and the lookup that follows relies on assignNextCardsToMatch adding an entry
            // under match.id, or the indexer throws.
            if (selectionDictionary.ContainsKey(match.id))
            {
                Debug.Log("Match selection found for " + match.id);
                playerGrid.cardSelection = selectionDictionary[match.id];
            }
            else
            {
                Static.playerData.assignNextCardsToMatch(match.id);
                playerGrid.cardSelection = selectionDictionary[match.id];
            }
        }

        public void GetMatchUpdate()
        {
            // Set before the request starts. The callback's match parameter is the fresh data; it
            // replaces both this.match and Static.currentMatch, and the stars, round text and
            // times are then recomputed from it.
            waitingForMatchUpdate = true;
            StartCoroutine(ServerManager.GetMatchData(match.id,
                match =>
                {
                    waitingForMatchUpdate = false;
                    this.match = Static.currentMatch = match;

                    SetStars();
                    updateRoundText();
                    startTime = match.LastMoveTime();
                    endTime = startTime.AddSeconds(match.roundLength + BUFFER_TIME);
                }
            ));
        }

        private void SetStars()
        {
            playerStarArc.SetStarCount(match.getStars(RSBE.SIDE.PLAYER));
            opponentStarArc.SetStarCount(match.getStars(RSBE.SIDE.OPPONENT));
        }


        private void GetRoundUpdate()
        {
            Debug.Log("Client Player Number: " + player.data.number);
            // Asks the server over the socket for the current round details; any reply is handled
            // outside this method.
            var json = new Dictionary<string, object>
            {
                {"jwt_token", Static.sessionToken},
                {"gameid", Static.currentMatch.id}
            };
            ServerManager.socket.Emit("roundetails", json);
        }

        /// <summary>
        /// Sets the start and end times for a round.
        /// </summary>
        private void SetRoundTimes()
        {
            startTime = match.LastMoveTime();
            endTime = startTime.AddSeconds(match.roundLength + BUFFER_TIME);
        }

        private void updateRoundText()
        {
            RoundText.text = Lang.Say("round").ToUpper() + " " + match.currentRound;
        }

        /// <summary>
        /// Has to be set before the timer is started and *after* player selection is set
        /// </summary>
        public void LoadOpponent()
        {
            // Fetches the match again and, once it arrives, fills the opponent grid with
            // placeholder cards built from OpponentCardLayout, so that grid fills some time after
            // SetUpMatch returns.
            StartCoroutine(ServerManager.GetMatchData(match.id,
                match =>
                {
                    var oppSelection = CardSelection.Placeholder(match.OpponentCardLayout);
                    opponent.data.nextCardSelection = oppSelection;
                    opponentGrid.cardSelection = oppSelection;
                    opponentGrid.loadCards();
                }
            ));
        }

        private IEnumerator CountdownClockRoutine()
        {
            // Loops only while match.status is ACTIVE, so a match that is not ACTIVE when the
            // routine starts never has its clock drawn.
            while (match.status == RSBE.MATCH_STATUS.ACTIVE)
            {
                var remaining = printCountdownClock();

                yield return new WaitForSeconds(.2f);

                // remaining was read before the wait, and the status is checked again because
                // EndRound may have changed it during the wait.
                if (remaining <= 0 && match.status == RSBE.MATCH_STATUS.ACTIVE)
                {
                    match.status = RSBE.MATCH_STATUS.BETWEEN_ROUNDS;
                    gameMessage.ShowMessage("Times Up");
                }
            }

            yield return null;
        }

        private int printCountdownClock()
        {
            // Truncation counts 0.7 s as 0, so time is up once less than a second remains. The
            // shown time is clamped to 0 through roundLength, which hides the buffer: with a 60 s
            // round and 64.3 s left, remaining is 64 and the clock shows 01:00.
            int remaining = (int) remainingTime;
            TimeSpan roundSpan = TimeSpan.FromSeconds(match.roundLength);
            TimeSpan timeRemaining =
                remaining < 0 ? TimeSpan.Zero
                : TimeSpan.FromSeconds(remaining) < roundSpan ? TimeSpan.FromSeconds(remaining) : roundSpan;

            // days holds the total whole hours, e.g. 1 day 2 hours gives 26 and a 26:MM:SS
            // display.
            int days = timeRemaining.Hours + (timeRemaining.Days * 24); //TimeSpan display days as well
            if (days > 0)
            {
                countdownClock.text = string.Format("{0:D2}:{1:D2}:{2:D2}", days, timeRemaining.Minutes,
                    timeRemaining.Seconds);
            }
            else if (timeRemaining.Minutes > 0)
            {
                countdownClock.text = string.Format("{0:D2}:{1:D2}", timeRemaining.Minutes, timeRemaining.Seconds);
            }
            else
            {
                // Under a minute the clock shows 0:SS, e.g. 45 s gives 0:45.
                countdownClock.text = string.Format("0:{0:D2}", timeRemaining.Seconds);
            }

            return remaining;
        }

        //Begin Match
        private void BeginRound()
        {
            Static.mouseCanDrag = true;
            status = RSBE.MATCH_STATUS.ACTIVE;
            Debug.Log($"Start {startTime} , End {endTime}");
        }

        /// <summary>
        /// Performs the logic for ending the playing round
        /// </summary>
        public void EndRound()
        {
            // onMoveMade can reach this more than once; the guard lets the rest run only once per
            // round.
            if (status == RSBE.MATCH_STATUS.BETWEEN_ROUNDS) return;
            status = match.status = RSBE.MATCH_STATUS.BETWEEN_ROUNDS;
            Debug.Log("ROUND IS OVER!!");
            StartCoroutine(endRoundRoutine());
        }

        private IEnumerator endRoundRoutine()
        {
            // The match is refreshed first so OpponentsLastMove and GetLastResult read server data
            // for the round just played.
            GetMatchUpdate();
            while (waitingForMatchUpdate) yield return null;

            var OpponentMove = match.OpponentsLastMove();
            if (OpponentMove == null)
            {
                Debug.LogWarning($"Opponents last move null - {OpponentMove}");
            }


            // Only a move with a grid position is looked up by id, and the indexer throws if that
            // id is not in the grid; otherwise playerCard keeps the card set when the move was
            // placed or restored.
            if (player.move != CardData.NoCard && player.move.position >= 0)
            {
                //Select client placed card from the player grid by ID
                playerCard = playerGrid.cardsById[player.move.id];
            }

            if (OpponentMove != CardData.NoCard)
            {
                //Select opponent placed card from the opponent grid by ID; a move replayed on entering
                //the match is a simulated card outside the grid (position -1), already in opponentCard
                if (opponent.move.position >= 0)
                    opponentCard = opponentGrid.cardsById[opponent.move.id];
                // The opponent card gets the real move data, then one frame passes before its face
                // is shown.
                opponentCard.setCardData(OpponentMove);
                yield return new WaitForEndOfFrame();
                opponentCard.showFace(true);
            }

            // Any other decision shows no message.
            switch (match.GetLastResult())
            {
                case RSBE.DECISION.WIN:
                    gameMessage.ShowMessage(Lang.Say("YOU WIN"));
                    break;
                case RSBE.DECISION.LOSE:
                    gameMessage.ShowMessage(Lang.Say("YOU LOSE"));
                    break;
                case RSBE.DECISION.DRAW:
                    gameMessage.ShowMessage(Lang.Say("DRAW"));
                    break;
            }

            StartCoroutine(nextRoundRoutine());
        }

        private IEnumerator nextRoundRoutine()
        {
            // The times come from the refreshed match, and the restarted clock loops only if that
            // match reports ACTIVE.
            SetRoundTimes();

            StopCoroutine(countdown);
            countdown = StartCoroutine(CountdownClockRoutine());

            // The result stays on screen for four seconds before cleanup.
            yield return new WaitForSeconds(4);
            CleanupRound();
            SetNextRound();
            yield return null;
        }

        private void CleanupRound()
        {
            if (player.move != CardData.NoCard)
            {
                // A card restored outside the grid has no slot to remove, but the card object is
                // burned either way, so playerCard must be set whenever player.move is.
                if (player.move.position >= 0)
                    playerGrid.cardSelection.removeCard(player.move.position);
                playerCard.Burn();
            }

            if (opponent.move != CardData.NoCard)
            {
                if (opponent.move.position >= 0)
                    opponentGrid.cardSelection.removeCard(opponent.move.position);
                opponentCard.Burn();
            }

            counter.UpdateCounter();
            // Clearing the stored last move stops setCurrentMove from rebuilding this round's card
            // later.
            Storage.clearLastMove(match.id);
        }

        /// <summary>
        /// Sets the next round or outputs the match reults if this was the last round.
        /// </summary>
        private void SetNextRound()
        {
            if (CheckForMatchIsOver())
            {
                gameMessage.ShowMessage("Match Over");
                RoundText.text = Lang.Say("Complete") + " - " + match.rounds + Lang.Say("rounds");
                // winner must be a numeric string, or Convert.ToInt32 throws. With clientRole 2, a
                // winner of 2 is a win, 1 a loss and 0 a draw.
                var winner = Convert.ToInt32(match.winner);
                if (winner == match.clientRole)
                    Static.result = Lang.Say("YOU WIN");
                else if (winner == 0)
                    Static.result = Lang.Say("DRAW");
                else
                    Static.result = Lang.Say("YOU LOSE");
                ShowEndResult();
                return;
            }

            // Clearing both moves makes hasPlaced false on each side for the new round.
            playerCard = null;
            opponentCard = null;

            player.clearMove();
            opponent.clearMove();

            startTime = match.LastMoveTime();
            endTime = startTime.AddSeconds(match.roundLength + BUFFER_TIME);
            BeginRound();
        }

        private bool CheckForMatchIsOver()
        {
            // Any non-empty winner value ends the match.
            return match.winner != "";
        }

        private void ShowEndResult()
        {
            Storage.clearLastMove(match.id);
            SceneManager.LoadScene("Result");
        }

        public void setCurrentMove(RSBE.SIDE side, int position)
        {
            if (side == RSBE.SIDE.PLAYER)
            {
                // Dragging is turned off because this side has already moved this round.
                Static.mouseCanDrag = false;
                // The card is rebuilt from the type saved by submitMove, set at playerPlace face
                // up, and recorded with loadPlaced so it is not submitted again.
                var playersLastMove = Storage.getLastMove(match.id);
                Debug.Log("PLAYERS LAST MOVE " + playersLastMove);
                var newCard = playerGrid.CreatePlacedCard(playersLastMove, "");
                newCard.gameObject.transform.position = playerPlace.transform.position;
                newCard.showFace(true);
                playerCard = newCard;
                player.loadPlaced(newCard.data);
            }

            if (side == RSBE.SIDE.OPPONENT)
            {
                // The opponent gets a simulated card from AutoCardDrag. place on the opponent side
                // does not call back into onMoveMade, and setCurrentMove never calls EndRound
                // itself.
                opponentCard = Static.opponentGrid.GetComponent<AutoCardDrag>().dragSimulateCard(position);
                opponent.place(opponentCard.data);
            }
        }

        public void onMoveMade(RSBE.SIDE side, int position)
        {
            if (side == RSBE.SIDE.OPPONENT)
            {
                // AutoCardDrag animates the opponent's card to the given position, and the result
                // is recorded as the opponent's move.
                opponentCard = Static.opponentGrid.GetComponent<AutoCardDrag>().dragCardToTarget(position);
                opponent.place(opponentCard.data);
            }
            else
            {
                Debug.LogWarning($"Player Move Position{player.move.position}");
                // For the player, GamePlayer.place has already stored the move, which submitMove
                // reads.
                submitMove();
            }

            // The round ends as soon as both sides hold a move, whichever side arrives second.
            if (player.hasPlaced && opponent.hasPlaced)
            {
                EndRound();
            }
        }

        private void submitMove()
        {
            var json = new Dictionary<string, object>
            {
                {"jwt_token", Static.sessionToken},
                {"match_type", RSBE.MatchTypeToString(match.type)},
                {"username", Static.username},
                {"card_number", player.move.id},
                {"gameid", Static.currentMatch.id},
                {"card_position", player.move.position}
            };

            Debug.Log($"Submit move {json["card_number"]} for {json["gameid"]} pos: {player.move.position}");
            ServerManager.socket.Emit("move", json);

            // After sending, the card leaves the selection, and its type is saved so
            // setCurrentMove can rebuild the player's card from it.
            playerGrid.cardSelection.removeCard(player.move.position);

            Storage.saveLastMove(match.id, player.move.type);
        }

        /// <summary>
        /// Sends a nothing animation on the server so that it is ready for the opponents move.
        /// </summary>
        public void MakeNoMove()
        {
            // The payload has the same shape as in submitMove, but nothing is removed from the
            // selection or saved locally.
            var json = new Dictionary<string, object>
            {
                {"jwt_token", Static.sessionToken},
                {"match_type", RSBE.MatchTypeToString(match.type)},
                {"username", Static.username},
                {"card_number", "NONE"},
                {"gameid", Static.currentMatch.id},
                {"card_position", -1}
            };
            ServerManager.socket.Emit("move", json);
            Debug.Log("No move submited, match type: " + json["match_type"]);
        }

        public void quitMatch()
        {
            //Set user to left match
            var json = new Dictionary<string, string>
            {
                {"jwt_token", Static.sessionToken},
                {"publickey", Static.walletAddress},
                {"username", Static.username},
                {"gameid", match.id}
            };
            Debug.Log("Emit End_Game gameid: " + json["gameid"] + " username: " + json["username"] +
                      "\npubkey: " + json["publickey"]);
            // Only emits End_Game; the scene stays loaded.
            ServerManager.socket.Emit("End_Game", json);
        }

        public void GetServerTime()
        {
            Debug.Log("Offset " + Static.serverTimeOffset);
            Debug.Log(ServerManager.ServerTime());
        }

        /// <summary>
        /// When match is being aborted
        /// </summary>
        internal void Abort()
        {
            // Unlike GoHome, this makes no LeaveMatch call before returning to the menu.
            SceneManager.LoadScene("GameMenu");
        }

        public void GoHome()
        {
            ServerManager.LeaveMatch(match.id);
            Debug.Log("GO HOME PRESSED");
            SceneManager.LoadScene("GameMenu");
        }
    }
}
