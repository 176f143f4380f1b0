/*
 * One row of the active matches list. LoadMatch copies a MatchData into the text fields and keeps
 * its id, which the enter and quit buttons pass to ServerManager.
 */
using UnityEngine;
using TMPro;
using Roshambo.Networking;

public class MatchListing : MonoBehaviour
{
    private string id;
    [SerializeField]
    private TextMeshProUGUI matchName;
    [SerializeField]
    private TextMeshProUGUI startDate;
    [SerializeField]
    private TextMeshProUGUI matchType;
    [SerializeField]
    private TextMeshProUGUI rounds;
    [SerializeField]
    private TextMeshProUGUI roundLength;
    [SerializeField]
    private TextMeshProUGUI opponentName;

    public MatchData match { get; private set; }

    public void LoadMatch(MatchData match)
    {
        this.id = match.id;
        this.match = match;
        // Substring(0,8) needs an id of at least eight characters; a shorter id throws.
        this.matchName.text = match.id.Substring(0,8) + "...";
        this.matchType.text = RSBE.MatchTypeAndRulesString(match.type,match.rules);
        this.rounds.text = match.rounds.ToString();
        this.roundLength.text = UTools.timeString(match.roundLength);
        this.opponentName.text = match.GetOpponentName();
        // DateTime.MinValue marks a match with no start date yet, which is shown as waiting text.
        this.startDate.text = match.startDate != System.DateTime.MinValue ? match.startDate.ToString() : Lang.Say("waiting_to_start");
    }

    public void EnterMatch() {
        ServerManager.EnterMatch(this.id);
    }

    public void QuitMatch() {
        ServerManager.LeaveMatch(this.id, "End_Game");
        // The row removes itself right after sending the leave request, without waiting for a
        // reply.
        Destroy(gameObject);
    }
}
