/*
 * Tracks which cards sit in which slots of a grid of RSBE.cardGridSize slots. addCard and
 * removeCard keep four things in step: the slot array, each card's position, Count and the ids in
 * SelectedCards. SelectedCards is a static list shared by every selection. Placeholder fills a
 * layout with dummy cards, and ReturnCardToStock moves a card back into the matching list in
 * Static.playerData.stock. ToPositionArray reports which slots are filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardSelection
{
    /// <summary>
    /// Collects ids across all selections at once. List.Remove drops only the first matching id, so
    /// a duplicate id added twice needs two removals.
    /// </summary>
    public static List<int> SelectedCards = new List<int>();
    public CardData[] cards { get; private set; }
    public string matchID { get; private set; }
    /// <summary>
    /// A selection counts as assigned once assignToMatch has stored a match id.
    /// </summary>
    bool assigned { get { return matchID != null; } }
    public int Count { get; private set; }

    /// <summary>
    /// Returns a new array on each read, with every slot true; passing it to Placeholder fills the
    /// whole grid.
    /// </summary>
    public static bool[] fullLayout
    {
        get
        {
            bool[] layout = new bool[RSBE.cardGridSize];
            for (int i = 0; i < RSBE.cardGridSize; i++)
            {
                layout[i] = true;
            }
            return layout;
        }
    }

    private static CardSelection PlaceholderSelection;
    public CardSelection()
    {
        cards = new CardData[RSBE.cardGridSize];
        Count = 0;
    }
    public void assignToMatch(string id)
    {
        matchID = id;
    }
    public bool addCard(CardData card, int position)
    {
        // An occupied position refuses the add before the ID is recorded or the position set.
        if (cards[position] != null)
        {
            return false;
        }
        SelectedCards.Add(card.id);
        card.position = position;
        cards[position] = card;
        card.Select(position);
        Count++;
        return true;
    }
    /// <summary>
    /// The slot must hold a card: an empty slot makes card.id throw a NullReferenceException.
    /// </summary>
    public CardData removeCard(int position)
    {
        CardData card = cards[position];
        SelectedCards.Remove(card.id);
        card.Deselect();
        cards[position] = null;
        Count--;
        return card;
    }

    public void Clear()
    {
        // Deselects the cards and removes their IDs from SelectedCards, then drops them.
        foreach (CardData card in cards)
        {
            if (card != null)
                removeCard(card.position);
        }
        cards = new CardData[RSBE.cardGridSize];
        Count = 0;
    }

    /// <summary>
    /// Builds a new selection with a dummy card in each slot whose layout entry is true, and stores
    /// it in the static PlaceholderSelection, replacing any earlier one. The layout needs at least
    /// cardGridSize entries. Dummy ids are (i + 1) * -10: slot 0 gets -10 and slot 2 gets -30, so
    /// they stay negative and distinct.
    /// </summary>
    public static CardSelection Placeholder(bool[] layout)
    {
        string str = "";
        foreach (bool item in layout)
        {
            str += item ? " ! " : " - ";
        }
        Debug.LogWarning("Placehodler layout " + str);
        PlaceholderSelection = new CardSelection();
        for (int i = 0; i < RSBE.cardGridSize; i++)
        {
            if (layout[i])
            {
                CardData card = new CardData((i + 1) * -10, RSBE.TYPE.NONE, "placeholder");
                PlaceholderSelection.addCard(card, i);
                // Dummy cards are not chosen cards, so their IDs do not stay in SelectedCards.
                SelectedCards.Remove(card.id);
            }
        }
        return PlaceholderSelection;
    }

    /// <summary>
    /// Does nothing for an empty slot. Otherwise it frees the slot and appends the card to the
    /// stock list for its type, which must exist in Static.playerData.stock.
    /// </summary>
    public void ReturnCardToStock(int index)
    {
        CardData card = cards[index];
        if (card == null)
            return;
        Debug.Log(string.Format("Return card {0}, {1} to stock", card.id, card.type));
        removeCard(card.position);
        Static.playerData.stock[card.type].Add(card);
    }

    public void ReturnAllCards()
    {
        foreach (CardData card in cards)
        {
            if (card != null)
                ReturnCardToStock(card.position);
        }
    }



    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(" | ");
        foreach (CardData card in cards)
        {
            if (card == null)
                sb.Append("___");
            else
                sb.Append(card.id.ToString());
            sb.Append(" | ");
        }
        sb.Append(" Count: " + Count);
        return sb.ToString();
    }

    /// <summary>
    /// Gives true for each filled slot; the result can be fed to Placeholder to copy this
    /// selection's shape.
    /// </summary>
    internal bool[] ToPositionArray()
    {
        bool[] layout = new bool[RSBE.cardGridSize];
        for (int i = 0; i < RSBE.cardGridSize; i++)
        {
            layout[i] = cards[i] != null;
        }
        return layout;
    }
}
