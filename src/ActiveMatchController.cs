using System.Collections.Generic;
using UnityEngine;
using Roshambo.Networking;

/// <summary>
/// Fills the active matches menu with one MatchListing row per match in Static.MatchHistory that is
/// not over.
/// </summary>
public class ActiveMatchController : MonoBehaviour
{
    [SerializeField]
    private MatchListing listingPrefab;
    [SerializeField]
    private Transform container;

    private List<MatchListing> listings = new List<MatchListing>();

    public void LoadMatchListings()
    {
        foreach (MatchListing listing in listings)
        {
            Destroy(listing.gameObject);
        }
        listings.Clear();
        Transform parent = container != null ? container : transform;
        foreach (MatchData match in Static.MatchHistory)
        {
            if (match.status == RSBE.MATCH_STATUS.OVER)
                continue;
            MatchListing listing = Instantiate(listingPrefab, parent);
            listing.LoadMatch(match);
            listings.Add(listing);
        }
    }
}
