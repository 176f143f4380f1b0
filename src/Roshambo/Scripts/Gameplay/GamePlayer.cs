/*
 * Holds one side's player data and its move for the current round, with CardData.NoCard meaning no
 * move, so hasPlaced tells GameplayManager whether that side has played.
 */
using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    public class GamePlayer
    {
        public GameplayManager gm;

        public PlayerData data { get; private set; }
        public RSBE.SIDE side { get; private set; }

        public CardData move { get; private set; }
        public bool hasPlaced => move != CardData.NoCard;


        public GamePlayer(PlayerData data, RSBE.SIDE side)
        {
            this.data = data;
            this.side = side;

            move = CardData.NoCard;
        }

        /// <summary>
        /// Handles the logic for when this player has placed their card to the table.
        /// </summary>
        /// <param name="card">The move card</param>
        public void place(CardData card)
        {
            Debug.Log($"{data.username} has placed {card}");
            move = card;

            // Only the local player reports back through gm, which must be set first; the
            // opponent's moves come from GameplayManager.onMoveMade, which calls place itself.
            if (side == RSBE.SIDE.PLAYER)
                gm.onMoveMade(side, card.position);
        }

        /// <summary>
        /// Records a move without notifying gm, so a restored move is not submitted again.
        /// </summary>
        public void loadPlaced(CardData card)
        {
            move = card;
        }

        public void clearMove()
        {
            move = CardData.NoCard;
        }
    }
}
