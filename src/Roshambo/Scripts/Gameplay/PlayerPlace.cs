/*
 * A drop place for the player's card: a card dropped here turns off further dragging, rests at
 * this place, and is recorded as the player's move.
 */
using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    public class PlayerPlace : DropPlace
    {
        [SerializeField] private GameplayManager gameplayManager;

        public override void CardIsPlaced(DragAndDrop dropped)
        {
            Static.mouseCanDrag = false;
            dropped.homePos = transform.localPosition;
            Debug.Log($"Player places: {dropped.card.data}");
            gameplayManager.player.place(dropped.card.data); //Put card in PlayerSlot
            gameplayManager.playerCard = dropped.card;
        }
    }
}
