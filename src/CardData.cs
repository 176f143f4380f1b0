/*
 * Holds one card: a fixed id and type, an owner that setOwner can change, and the grid slot the
 * card occupies in a selection. Select and Deselect set and clear that slot.
 */
using UnityEngine;

public class CardData
{
    public int id { get; private set; }
    public RSBE.TYPE type { get; private set; }
    public string owner { get; private set; }
    public int position { get; set; }
    public CardData(int id, RSBE.TYPE type, string owner)
    {
        this.id = id;
        this.type = type;
        this.owner = owner;
        // -1 marks a card not placed in any slot.
        position = -1;
    }

    public void setOwner(string newOwner)
    {
        this.owner = newOwner;
    }
    public void Select(int position)
    {
        this.position = position;
    }
    public void Deselect()
    {
        position = -1;
    }

    public override string ToString()
    {
        return string.Format("Card id: {0}, type {1}, position: {2}, owner: {3}", id, RSBE.TypeToName(type), position, owner);

    }

    /// <summary>
    /// A single shared sentinel with id -1, so any change to its position or owner is seen by every
    /// user of it.
    /// </summary>
    public static readonly CardData NoCard = new CardData(-1, RSBE.TYPE.NONE, "");
}
