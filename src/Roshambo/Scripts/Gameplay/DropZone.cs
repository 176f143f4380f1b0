using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    /// <summary>
    /// One position of the card select grid: a stock card dropped here selects a card of its type
    /// at this position.
    /// </summary>
    public class DropZone : DropPlace
    {
        public int position;

        public override void CardIsPlaced(DragAndDrop dropped)
        {
            CardGrid grid = transform.parent.GetComponent<CardGrid>();
            Static.playerData.AutoSelectCard(dropped.card.data.type, position, grid.cardSelection);
            // The dragged stock card goes back home and can be dragged again.
            dropped.card.placed = false;
            grid.loadCards();
        }
    }
}
