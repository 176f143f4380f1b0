/*
 * Writes the player's rock, paper and scissors stock counts from ServerManager into three
 * serialized text fields. The counts are refreshed every frame in Update, so the numbers follow
 * any stock change without another call.
 */
using UnityEngine;
using TMPro;
using Roshambo.Networking;

namespace Roshambo.Scripts.Gameplay
{
    /// <summary>
    /// Shows how many cards of each type the player has in stock.
    /// </summary>
    public class Counter : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI rock;
        [SerializeField]
        private TextMeshProUGUI paper;
        [SerializeField]
        private TextMeshProUGUI scissors;

        void Update()
        {
            UpdateCounter();
        }

        public void UpdateCounter()
        {
            rock.text = ServerManager.GetPlayerStockCount(RSBE.TYPE.ROCK).ToString();
            paper.text = ServerManager.GetPlayerStockCount(RSBE.TYPE.PAPER).ToString();
            scissors.text = ServerManager.GetPlayerStockCount(RSBE.TYPE.SCISSORS).ToString();
        }
    }
}
