using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    /// <summary>
    /// A place a dragged card can be dropped on: a card entering its trigger targets it, and
    /// CardIsPlaced runs when the card is released there.
    /// </summary>
    public abstract class DropPlace : MonoBehaviour
    {
        public abstract void CardIsPlaced(DragAndDrop dropped);

        protected void OnTriggerEnter2D(Collider2D obj)
        {
            if (obj.gameObject.tag == "Card")
            {
                obj.gameObject.GetComponent<DragAndDrop>().SetTarget(this);
            }
        }

        protected void OnTriggerExit2D(Collider2D obj)
        {
            if (obj.gameObject.tag == "Card")
            {
                obj.gameObject.GetComponent<DragAndDrop>().ClearTarget();
            }
        }
    }
}
