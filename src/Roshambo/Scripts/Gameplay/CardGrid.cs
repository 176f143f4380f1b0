/*
 * Lays out a card grid, keeps its card objects in step with a CardSelection, and gives individual
 * cards drag-and-drop behaviour. CardGrid places one spot per cell, plus a drop zone per cell on
 * selection grids. It then builds a Card at the matching cell for each non-null entry of its
 * selection and indexes it by id. On removable grids a long press on a card hands it back to the
 * player's stock and rebuilds the grid. DragAndDrop makes an unplaced card follow the mouse while
 * held and glides it back to homePos when released; a release over a DropPlace places the card and
 * notifies that place.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Roshambo.Scripts.Gameplay
{
    public class CardGrid : MonoBehaviour
    {
        [SerializeField] private GameObject spotPrefab;
        [SerializeField] private bool selectionGrid;
        public CardSelection cardSelection;

        public RSBE.SIDE side;

        public Vector2 gridSpacing = new Vector2(5f, 5f);

        private int rows = 3;
        private int cols = 3;

        /// <summary>
        /// Both containers hold exactly the cards built by loadCards; cards from CreatePlacedCard
        /// and MakeSimulateMoveCard are in neither, so ClearCards does not destroy them.
        /// </summary>
        public Dictionary<int, Card> cardsById = new Dictionary<int, Card>();
        public List<Card> CardList = new List<Card>();
        public Card extraCard;

        [SerializeField] private Card cardPrefab;
        [SerializeField] private DropZone dropZonePrefab;

        /// <summary>
        /// Created only on selection grids; it stays null on other grids.
        /// </summary>
        public List<DropZone> dropZones { get; private set; }
        [SerializeField] private bool removeableCards;

        void Start()
        {
            // The list must exist before loadGrid runs, because loadGrid adds a drop zone per cell
            // to it.
            if (selectionGrid) dropZones = new List<DropZone>();
            loadGrid();
            if (selectionGrid)
            {
                cardSelection = Static.playerData.nextCardSelection;
                loadCards();
            }
        }
        /// <summary>
        /// Loads the card grid.
        /// </summary>
        public void loadGrid()
        {
            // With 3 columns and 3 rows, cell i sits at column i % 3 and row i / 3, and rows grow
            // downward. For cell 4 with spacing 5, x = 1 * 5 = 5 and y = (-4 / 3) * 5 = -5, since
            // -4 / 3 truncates to -1.
            for (var i = 0; i < RSBE.cardGridSize; i++)
            {
                var xPosition = i % cols * gridSpacing.x; //Ex: if cols are 2, 0 % 2 = 0, 1 % 2 = 1, 2 % 2 = 0
                var yPosition = -i / rows * gridSpacing.y; // ex: if rows are 2,-0 / 2 = 0, -1 / 2 = 0, -2 / 2 = -1

                var position = new Vector3(xPosition, yPosition, 0);

                var spot = Instantiate(spotPrefab, transform);
                spot.transform.localPosition = position;

                if (!selectionGrid) continue;

                var dropZone = Instantiate(dropZonePrefab, transform);
                dropZone.position = i;
                dropZone.transform.localPosition = position;
                dropZones.Add(dropZone);
            }
        }

        /// <summary>
        /// Destroy all card objects and clear the containers.
        /// </summary>
        public void ClearCards()
        {
            // Destroyed Unity objects compare equal to null, so the check skips cards already
            // gone.
            if (cardsById.Count > 0)
            {
                foreach (var card in cardsById.Values)
                {
                    if (card != null)
                        Destroy(card.gameObject);
                }
                cardsById.Clear();
            }

            CardList.Clear();
        }

        /// <summary>
        /// Load all cards from the CardSelection back into the grid.
        /// </summary>
        public void loadCards()
        {
            Debug.Log("Load Cards " + cardSelection + "\n" + Time.time);
            // Clearing first lets loadCards run repeatedly without leaving duplicate objects or
            // making Add fail on ids already present.
            ClearCards();

            var cards = cardSelection.cards;
            // i advances for null entries too, so each card stays in the cell matching its index
            // in the selection.
            var i = 0;
            foreach (var cardData in cards)
            {
                var xPosition = i % cols * gridSpacing.x;
                var yPosition = -i / rows * gridSpacing.y;
                var pos = new Vector3(xPosition, yPosition, 0);

                if (cardData != null)
                {
                    var newCardObject = Instantiate(cardPrefab, transform);
                    newCardObject.setCardData(cardData);
                    // Dictionary.Add throws if two cards in the selection share an id.
                    cardsById.Add(newCardObject.data.id, newCardObject);
                    CardList.Add(newCardObject);
                    newCardObject.transform.localPosition = pos;
                    // Opponent cards get a z scale of -1, mirroring them relative to the player's
                    // cards.
                    newCardObject.transform.localScale =
                        new Vector3(1, 1, side == RSBE.SIDE.OPPONENT ? -1 : 1);


                    if (removeableCards)
                    {
                        newCardObject.SetRemoveable();
                        // Marking the card placed stops OnMouseDown from starting a drag, so a
                        // press on it goes to the long-press branch instead.
                        newCardObject.placed = true;

                        // The lambda captures this card, so the long press returns exactly that
                        // card.
                        newCardObject.GetComponent<DragAndDrop>().LongPressAction =
                            () => ReturnCardToStock(newCardObject);
                    }

                    newCardObject.SetSortingLayer("CardGrid");
                }

                i++;
            }
        }

        public Card CreatePlacedCard(RSBE.TYPE type, string ipfsAddress)
        {
            var newCardObject = Instantiate(cardPrefab, transform);
            // The card gets id -1 and no grid position; it is not registered in cardsById, and the
            // caller sets its position.
            newCardObject.setCardData(new CardData(-1, type, Static.username));
            newCardObject.Place();

            return newCardObject;
        }

        public Card MakeSimulateMoveCard(int position, string user)
        {
            var xPosition = position % cols * gridSpacing.x;
            var yPosition = -position / rows * gridSpacing.y;

            var newCardObject = Instantiate(cardPrefab, transform);
            // A placeholder of type NONE at the same cell position loadGrid uses for that index.
            newCardObject.setCardData(new CardData(-1, RSBE.TYPE.NONE, user));
            var pos = new Vector3(xPosition, yPosition, 0);
            newCardObject.transform.localPosition = pos;

            return newCardObject;
        }

        private void ReturnCardToStock(Card card)
        {
            Debug.Log($"Return card {card.data.id}, {card.data.type} to stock");
            // The card leaves the selection before the reload, or loadCards would rebuild it; the
            // reload also destroys this card's object.
            cardSelection.removeCard(card.data.position);
            Static.playerData.stock[card.data.type].Add(card.data);
            loadCards();
        }
    }


    public class DragAndDrop : MonoBehaviour
    {
        private Vector3 mouseOffset;
        public Card card { get; private set; }
        public Vector3 homePos;
        DropPlace target;

        /// <summary>
        /// Static, so every DragAndDrop shares one counter; each new long press resets it to 0.
        /// </summary>
        static float longPressCounter = 0f;
        static readonly float longPressLimit = 1f;
        public bool longPressRemovable;
        bool longPressActive;
        public System.Action LongPressAction;

        public GameObject ReturnPrefab;
        ReturnIcon returnIcon;

        void Start()
        {
            card = gameObject.GetComponent<Card>();
            homePos = transform.position;
        }

        void Update()
        {
            if (card.held)
            {
                //Make Card follow mouse so long as LM button remains pressed
                transform.localPosition = getMousePos() + mouseOffset;
            }
            else if ((transform.position - homePos).magnitude > 0.01)
            {
                // A released card more than 0.01 units from homePos is eased back a step each
                // frame.
                returnToHome();
            }

            if (longPressRemovable && longPressActive)
            {
                longPressCounter += Time.deltaTime;
                returnIcon.SetCompletionPercent(longPressCounter / longPressLimit);
                // Example: after 0.5 s the icon shows 0.5; the action fires on the first frame
                // past 1 s, and the press is then cleared.
                if (longPressCounter > longPressLimit)
                {
                    LongPressAction();
                    clearLongPress();
                }
            }
        }

        void OnMouseDown()
        {
            // A drag needs an unplaced card and the global drag switch; a placed card on a
            // removable grid starts a long press instead.
            if (!card.placed && Static.mouseCanDrag)
            {
                // The offset keeps the grab point under the cursor rather than snapping the card's
                // origin to it.
                mouseOffset = transform.localPosition - getMousePos();
                card.pickUp();
                card.SetSortingLayer("Top Card");
            }
            else if (longPressRemovable)
            {
                Debug.Log("Long Press activate\n" + Time.time);
                longPressCounter = 0;
                longPressActive = true;


                // The return icon is a child of the card and is destroyed by clearLongPress.
                var returnObj = Instantiate(ReturnPrefab, transform);
                returnIcon = returnObj.GetComponent<ReturnIcon>();
                returnIcon.SetCompletionPercent(0);
            }
        }

        void OnMouseUp()
        {
            card.putDown();

            // target is whichever DropPlace was last passed to SetTarget and not cleared since.
            if (target != null)
            {
                setPlace();
            }

            // Releasing before the limit cancels the long press.
            if (longPressActive)
            {
                clearLongPress();
                Debug.Log("LongPress canceled\n" + Time.time);
            }
        }

        void clearLongPress()
        {
            longPressCounter = 0;
            longPressActive = false;
            Destroy(returnIcon.gameObject);
            returnIcon = null;
        }

        Vector3 getMousePos()
        {
            Vector3 p = Input.mousePosition; //Get mouse position over screen (0,0 BL, Screensize topright)
            p = Camera.main.ScreenToWorldPoint(p);
            return p;
        }

        void returnToHome()
        {
            card.SetSortingLayer("Card Grid");
            // Lerp uses t = deltaTime / 0.1, so at 60 fps each frame covers about a sixth of the
            // remaining distance; a frame longer than 0.1 s clamps t to 1 and snaps the card home.
            transform.position = Vector3.Lerp(transform.position, homePos, Time.deltaTime / .1f);
        }

        void setPlace()
        {
            if (target != null)
            {
                // Place runs before the notification, so the place sees the card already placed.
                card.Place();
                target.CardIsPlaced(this);
            }
        }

        public void SetTarget(DropPlace place)
        {
            target = place;
        }

        public void ClearTarget()
        {
            target = null;
        }

        public override string ToString()
        {
            return "Drag and Drop component\n of Card: " + card.data;
        }
    }
}
