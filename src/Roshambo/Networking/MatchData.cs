/*
 * Builds a match from the server's match dictionary and answers questions about it from this
 * client's side. FromDictionary reads every key through the get, text, number and date helpers, so
 * an absent or mistyped value becomes empty text, 0, MinValue or false instead of an error, though
 * date text that cannot be parsed still throws. The client's role comes from comparing player1
 * with Static.username, and the opponent's name, stars, layout and last card are picked through
 * it. Round results come from the last history entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Roshambo.Networking
{
    /// <summary>
    /// One match as the server describes it (its match dict), seen from this client's side.
    /// </summary>
    public class MatchData
    {
        public static readonly MatchData nullMatch = new MatchData { id = "00000000-0000-0000-0000-000000000000" };

        public string json_string;
        public string id;
        public RSBE.MATCH_TYPE type;
        public string rules = "";
        public int rounds;
        public int roundLength;
        public DateTime startDate = DateTime.MinValue;
        public int currentRound;
        public RSBE.MATCH_STATUS status = RSBE.MATCH_STATUS.NONE;
        /// <summary>
        /// "" while the match runs, then "0" (draw), "1" or "2".
        /// </summary>
        public string winner = "";

        private string player1 = "";
        private string player2 = "";
        private bool player1Joined;
        private bool player2Joined;
        private string player1Layout = "";
        private string player2Layout = "";
        private int player1Stars;
        private int player2Stars;
        private DateTime roundStart = DateTime.MinValue;
        private List<Dictionary<string, object>> history = new List<Dictionary<string, object>>();

        /// <summary>
        /// 1 when this client is player 1, else 2.
        /// </summary>
        public int clientRole { get { return player1 == Static.username ? 1 : 2; } }
        public bool BothJoined { get { return player1Joined && player2Joined; } }
        /// <summary>
        /// Prefix of the opponent's keys in a history entry, so OpponentsLastMove reads
        /// "player2_card" and "player2_position" when this client is player 1.
        /// </summary>
        private string opponentKey { get { return clientRole == 1 ? "player2" : "player1"; } }

        public static MatchData FromDictionary(Dictionary<string, object> data)
        {
            var match = new MatchData();
            match.id = text(data, "gameid");
            match.type = RSBE.StringToMatchType(text(data, "match_type"));
            match.rules = text(data, "rules");
            match.rounds = number(data, "rounds");
            match.roundLength = number(data, "round_length");
            match.startDate = date(data, "start_date");
            match.player1 = text(data, "player1");
            match.player2 = text(data, "player2");
            // Only a boxed bool counts: an absent key, null or a string such as "true" gives
            // false.
            match.player1Joined = get(data, "player1_joined") as bool? ?? false;
            match.player2Joined = get(data, "player2_joined") as bool? ?? false;
            match.player1Layout = text(data, "player1_layout");
            match.player2Layout = text(data, "player2_layout");
            RSBE.MATCH_STATUS status;
            // Matches enum names ignoring case; unknown text, including the empty text of an
            // absent key, gives NONE.
            match.status = Enum.TryParse(text(data, "status"), true, out status) ? status : RSBE.MATCH_STATUS.NONE;
            match.currentRound = number(data, "current_round");
            match.roundStart = date(data, "round_start");
            match.player1Stars = number(data, "player1_stars");
            match.player2Stars = number(data, "player2_stars");
            match.winner = text(data, "winner");
            var history = get(data, "history") as List<object>;
            if (history != null)
            {
                foreach (var entry in history)
                    match.history.Add(entry as Dictionary<string, object>);
            }
            return match;
        }

        public string GetOpponentName()
        {
            return clientRole == 1 ? player2 : player1;
        }

        /// <summary>
        /// When the current round started (UTC).
        /// </summary>
        public DateTime LastMoveTime()
        {
            return roundStart;
        }

        public int getStars(RSBE.SIDE side)
        {
            // Picks player1's count when this client's role and the asked side line up: role 1
            // with PLAYER, or role 2 with the other side. With role 2 and PLAYER this is false ==
            // true, so player2Stars.
            bool player1Side = (clientRole == 1) == (side == RSBE.SIDE.PLAYER);
            return player1Side ? player1Stars : player2Stars;
        }

        /// <summary>
        /// The opponent's grid positions still holding a card.
        /// </summary>
        public bool[] OpponentCardLayout
        {
            get
            {
                string layout = clientRole == 1 ? player2Layout : player1Layout;
                bool[] positions = new bool[RSBE.cardGridSize];
                // One flag per grid position, where '1' means a card is there. A layout shorter
                // than cardGridSize leaves the rest false and extra characters are ignored, so
                // "101" gives true, false, true, then false. A new array is built on every read.
                for (int i = 0; i < positions.Length && i < layout.Length; i++)
                {
                    positions[i] = layout[i] == '1';
                }
                return positions;
            }
        }

        /// <summary>
        /// The card the opponent played in the last finished round, or NoCard.
        /// </summary>
        public CardData OpponentsLastMove()
        {
            if (history.Count == 0)
                return CardData.NoCard;
            var last = history[history.Count - 1];
            // Only the newest history entry counts; an unknown card name gives NoCard, and an
            // absent card id or position becomes -1.
            RSBE.TYPE type = RSBE.NameToType(text(last, opponentKey + "_card"));
            if (type == RSBE.TYPE.NONE)
                return CardData.NoCard;
            var card = new CardData(number(last, opponentKey + "_card_id", -1), type, GetOpponentName());
            card.position = number(last, opponentKey + "_position", -1);
            return card;
        }

        public RSBE.DECISION GetLastResult()
        {
            if (history.Count == 0)
                return RSBE.DECISION.NONE;
            // The entry's winner is 0 for a draw or the winning role, so with clientRole 2 a
            // winner of 2 is WIN and 1 is LOSE; an absent winner reads as 0, a draw.
            int roundWinner = number(history[history.Count - 1], "winner");
            if (roundWinner == 0)
                return RSBE.DECISION.DRAW;
            return roundWinner == clientRole ? RSBE.DECISION.WIN : RSBE.DECISION.LOSE;
        }

        public void RoundsTest()
        {
            foreach (var entry in history)
            {
                Debug.Log(string.Format("Round {0}: {1} ({2}) vs {3} ({4}), winner {5}",
                    text(entry, "round"), text(entry, "player1_card"), text(entry, "player1_position"),
                    text(entry, "player2_card"), text(entry, "player2_position"), text(entry, "winner")));
            }
        }

        public override string ToString()
        {
            return string.Format("Match {0} ({1}) round {2}/{3}, {4} vs {5}, stars {6}:{7}, winner '{8}'",
                id, status, currentRound, rounds, player1, player2, player1Stars, player2Stars, winner);
        }

        private static object get(Dictionary<string, object> data, string key)
        {
            object value;
            data.TryGetValue(key, out value);
            return value;
        }

        private static string text(Dictionary<string, object> data, string key)
        {
            // An absent key or null value gives empty text, and a double is written with the
            // invariant culture, so 1.5 stays "1.5" on any device.
            return Convert.ToString(get(data, key), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Numbers arrive as double; a missing or non-numeric value gives the fallback.
        /// </summary>
        private static int number(Dictionary<string, object> data, string key, int fallback = 0)
        {
            double value;
            // Text is parsed with the invariant culture and cast to int, which drops the fraction
            // toward zero: "2.9" gives 2 and "-1.5" gives -1. Text such as "True" or empty text
            // gives the fallback.
            return double.TryParse(text(data, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : fallback;
        }

        /// <summary>
        /// ISO-8601 UTC text to a UTC DateTime; null gives DateTime.MinValue.
        /// </summary>
        private static DateTime date(Dictionary<string, object> data, string key)
        {
            string s = get(data, key) as string;
            if (string.IsNullOrEmpty(s))
                return DateTime.MinValue;
            // Text without a zone is taken as UTC and text with an offset is converted to UTC. A
            // non-string value gives MinValue through the as cast, and unparsable text throws
            // FormatException.
            return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
