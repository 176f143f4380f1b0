/*
 * Moves cards onto a target object without user input: a simulated card or an existing grid card
 * slides toward the target each frame and is placed on arrival, while placeCardOnTarget moves one
 * there at once without placing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    public class AutoCardDrag : MonoBehaviour
    {
        [SerializeField]
        GameObject target;

        [SerializeField]
        CardGrid grid;


        public Card dragSimulateCard(int position)
        {
            Card card = grid.MakeSimulateMoveCard(position, "Placeholder");
            card.SetSortingLayer("Card Grid");
            StartCoroutine(dragRoutine(card));
            return card;
        }
        public Card dragCardToTarget(int position)
        {
            // Find returns null when no card has that position, so the position must be present in
            // grid.CardList.
            Card card = grid.CardList.Find(c => c.data.position == position);
            card.SetSortingLayer("Card Grid");
            StartCoroutine(dragRoutine(card));
            return card;
        }

        public void placeCardOnTarget(int position)
        {
            Card card = grid.CardList.Find(c => c.data.position == position);
            card.SetSortingLayer("Card Grid");
            card.transform.position = target.transform.position;
        }

        IEnumerator dragRoutine(Card card)
        {
            Vector3 targetPos = target.transform.position;
            while ((card.transform.position - targetPos).magnitude > 0.1f)
            {
                // Each frame closes deltaTime/0.1 of the remaining gap, about a sixth at 60 fps,
                // and the loop stops once within 0.1 units; Lerp clamps the factor at 1 on slow
                // frames.
                card.transform.position = Vector3.Lerp(card.transform.position, targetPos, Time.deltaTime / 0.1f);
                yield return null;
            }
            card.Place();

            yield return null;
        }

    }
}
