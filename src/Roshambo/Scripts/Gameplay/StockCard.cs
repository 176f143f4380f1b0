using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    /// <summary>
    /// The card select pile of one type: a draggable card standing for the player's stock of that
    /// type. Dropped on a grid position it selects a stock card there (see DropZone).
    /// </summary>
    public class StockCard : MonoBehaviour
    {
        [SerializeField]
        private RSBE.TYPE type;

        void Start()
        {
            GetComponent<Card>().setCardData(new CardData(-1, type, Static.username));
        }
    }
}
