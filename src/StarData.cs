/*
 * Pairs a fixed id with a public, writable owner id string.
 */
using UnityEngine;

public class StarData
{
    public int id { get; private set; }
    public string ownerID;

    public StarData(int id, string ownerID)
    {
        this.id = id;
        this.ownerID = ownerID;
    }
}
