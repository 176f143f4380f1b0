/*
 * Keeps one player's card stock, split into a list per type, along with counters and card
 * selections keyed by match id. The selection being built is nextCardSelection, stored under
 * NEXT_MATCH. assignNextCardsToMatch files it under a real match id and starts a fresh one under
 * NEXT_MATCH. AutoSelectCard moves the first stocked card of a type into a chosen slot.
 */
using System.Collections.Generic;
using UnityEngine;
using static RSBE;
using Roshambo.Networking;
public class PlayerData
{
    public string username { get; private set; }
    public string email { get; private set; }
    public CardSelection nextCardSelection = new CardSelection();

    /// <summary>
    /// After resetStock only the ROCK, PAPER and SCISSORS keys exist. Any other type, such as NONE,
    /// makes AddCard, RemoveCard and AutoSelectCard throw KeyNotFoundException.
    /// </summary>
    public Dictionary<RSBE.TYPE, List<CardData>> stock { get; private set; }
    public int stars { get; set; }
    public int cards { get; set; }
    public int number { get; set; }

    public Dictionary<string, CardSelection> CardSelectionsByMatchID = new Dictionary<string, CardSelection>();

    public static string NEXT_MATCH = "next_match";

    public PlayerData(string username)
    {
        this.username = username;
        resetStock();
        number = 0;
        stars = 0;
        cards = 0;
        CardSelectionsByMatchID[NEXT_MATCH] = nextCardSelection;
    }
    public void AddCard(CardData card)
    {
        stock[card.type].Add(card);
    }

    public void RemoveCard(CardData card)
    {
        stock[card.type].Remove(card);
    }

    /// <summary>
    /// The filled selection stays reachable under matchID, and NEXT_MATCH then points to the new
    /// empty one. Reusing a match id replaces its earlier entry.
    /// </summary>
    public void assignNextCardsToMatch(string matchID)
    {
        nextCardSelection.assignToMatch(matchID);
        CardSelectionsByMatchID[matchID] = nextCardSelection;
        nextCardSelection = new CardSelection();
        CardSelectionsByMatchID[NEXT_MATCH] = nextCardSelection;
    }

    /// <summary>
    /// Replaces the dictionary with three empty lists, dropping every stocked card.
    /// </summary>
    public void resetStock()
    {
        stock = new Dictionary<TYPE, List<CardData>>();
        stock[RSBE.TYPE.ROCK] = new List<CardData>();
        stock[RSBE.TYPE.PAPER] = new List<CardData>();
        stock[RSBE.TYPE.SCISSORS] = new List<CardData>();
    }

    /// <summary>
    /// Returns false with no change if the slot is taken or the stock list for the type is empty.
    /// Otherwise it takes the first card in that list, places it, and removes it from stock, so the
    /// card ends up in the selection and not in stock.
    /// </summary>
    public bool AutoSelectCard(RSBE.TYPE type,int position, CardSelection selection)
    {
        if (selection.cards[position] != null)
        {
            return false;
        }
        
        if (stock[type].Count > 0)
        {
            CardData card = stock[type][0];
            card.Select(position);
            selection.addCard(card, position);
            stock[type].RemoveAt(0);
            Debug.Log(string.Format("Selecting {0} at position {1}", card.id, position));
            return true;
        }
        else
        {
            Debug.Log("NO CARD FOUND FOR SELECTION");
            return false;
        }
    }

    /// <summary>
    /// Selected counts the shared static SelectedCards list, so it covers every selection and not
    /// only this player's.
    /// </summary>
    public override string ToString()
    {
        return string.Format("Player {0} num: {1} ", username, number) +
               string.Format("\nRock: {0} ", stock[RSBE.TYPE.ROCK].Count) +
               string.Format(" PAPER: {0}", stock[RSBE.TYPE.PAPER].Count) +
               string.Format(" Scissors: {0}", stock[RSBE.TYPE.SCISSORS].Count) +
               string.Format(" Selected: {0}", CardSelection.SelectedCards.Count);
    }
}
