/*
 * Checks the game's rules for card selection, player loading, match reading and the chain's card
 * supply by calling the game's classes directly in this process. A static constructor points the
 * chain URL at the test server and sends PlayerPrefs to a fresh temporary file before any test
 * runs. The Match helper builds a MatchData from a server-shaped dictionary, seen from a chosen
 * username. Tests share static state such as CardSelection.SelectedCards, Static.playerData and
 * Static.username, so tests that depend on it set or clear it themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Roshambo.Blockchain;
using Roshambo.Networking;
using UnityEngine;
using Xunit;
using static RSBE;

/// <summary>The rules the jobs rest on, run in this process on the game's own classes.</summary>
[Collection("server")]
public class RuleTests
{
    static RuleTests()
    {
        Main.useDebugPanel = false;
        // Before any test method is compiled: CardFunctions reads the chain's URL when its type is first touched.
        Static.ethNetworkURL = Server.Url + "/eth";
        // A new GUID per run keeps saved preferences from leaking between runs or into a real
        // game's file.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    }

    [Fact]
    public void A_selection_refuses_an_occupied_position_and_frees_a_removed_one()
    {
        var selection = new CardSelection();
        var rock = new CardData(101, TYPE.ROCK, "p");
        Assert.True(selection.addCard(rock, 4));
        var paper = new CardData(102, TYPE.PAPER, "p");
        // Position 4 already holds the rock, so the paper is refused.
        Assert.False(selection.addCard(paper, 4));
        Assert.Same(rock, selection.cards[4]);
        Assert.Equal(1, selection.Count);
        // The refused card is neither recorded as selected nor moved.
        Assert.DoesNotContain(102, CardSelection.SelectedCards);
        Assert.Equal(-1, paper.position);
        Assert.Same(rock, selection.removeCard(4));
        Assert.Equal(-1, rock.position);
        Assert.Equal(0, selection.Count);
    }

    [Fact]
    public void AutoSelectCard_takes_the_oldest_card_of_a_type_unless_the_position_is_taken_or_none_is_left()
    {
        var player = new PlayerData("p");
        player.AddCard(new CardData(1, TYPE.ROCK, "p"));
        player.AddCard(new CardData(2, TYPE.ROCK, "p"));
        var selection = player.nextCardSelection;
        Assert.True(player.AutoSelectCard(TYPE.ROCK, 0, selection));
        Assert.Equal(1, selection.cards[0].id);
        Assert.Equal(0, selection.cards[0].position);
        // Refused because position 0 is taken, even though a rock is still in stock.
        Assert.False(player.AutoSelectCard(TYPE.ROCK, 0, selection));
        // Refused because the stock holds no paper, and position 1 stays empty.
        Assert.False(player.AutoSelectCard(TYPE.PAPER, 1, selection));
        Assert.Null(selection.cards[1]);
        Assert.Equal(2, player.stock[TYPE.ROCK].Single().id);
        // Bound to a match, the layout is no longer the one the next_match key gives.
        player.assignNextCardsToMatch("m1");
        Assert.Same(selection, player.CardSelectionsByMatchID["m1"]);
        Assert.Same(player.nextCardSelection, player.CardSelectionsByMatchID[PlayerData.NEXT_MATCH]);
    }

    [Fact]
    public void LoadPlayer_leaves_used_and_selected_cards_out_of_the_stock()
    {
        // The selected-card set is static and shared by all tests, so it is reset and card 3 is
        // marked as selected.
        CardSelection.SelectedCards.Clear();
        CardSelection.SelectedCards.Add(3);
        Static.playerData = null;
        // Numbers arrive as doubles, the form a JSON dictionary gives.
        ServerManager.LoadPlayer(new Dictionary<string, object>
        {
            { "username", "p" }, { "email", "p@example.com" }, { "stars", 7.0 },
            { "cards", new Dictionary<string, object> { { "ROCK", new List<object> { 1.0, 2.0, 3.0 } },
                { "PAPER", new List<object> { 4.0 } }, { "SCISSORS", new List<object>() } } },
            { "usedCards", new List<object> { 2.0, 4.0 } }
        });
        // Rock holds 1, 2 and 3; 2 is used and 3 is selected, so only 1 remains. Paper's only
        // card, 4, is used.
        Assert.Equal(new[] { 1 }, Static.playerData.stock[TYPE.ROCK].Select(c => c.id));
        Assert.Empty(Static.playerData.stock[TYPE.PAPER]);
        Assert.Equal(7, Static.playerData.stars);
        // Cleared again so that card 3 does not stay selected for later tests.
        CardSelection.SelectedCards.Clear();
    }

    /// <summary>
    /// Each tuple becomes a history round numbered from 1. Player 1 plays the given card (id 1,
    /// position 0) and player 2 always plays PAPER (id 26, position 8). Static.username decides
    /// which side the match is read from.
    /// </summary>
    static MatchData Match(string me, params (int winner, string card)[] rounds)
    {
        Static.username = me;
        var history = rounds.Select((r, i) => (object)new Dictionary<string, object>
        {
            { "round", i + 1.0 }, { "player1_card", r.card }, { "player1_card_id", 1.0 }, { "player1_position", 0.0 },
            { "player2_card", "PAPER" }, { "player2_card_id", 26.0 }, { "player2_position", 8.0 }, { "winner", (double)r.winner }
        }).ToList();
        return MatchData.FromDictionary(new Dictionary<string, object>
        {
            { "gameid", "g1" }, { "match_type", "short" }, { "rules", "standard" }, { "rounds", 3.0 }, { "round_length", 30.0 },
            { "start_date", null }, { "player1", "ann" }, { "player2", "bob" }, { "player1_joined", true }, { "player2_joined", true },
            { "player1_layout", "100010001" }, { "player2_layout", "110000000" }, { "status", "active" }, { "current_round", 2.0 },
            { "round_start", "2026-01-02T03:05:00.000Z" }, { "player1_stars", 4.0 }, { "player2_stars", 2.0 },
            { "history", history }, { "winner", "" }
        });
    }

    [Fact]
    public void MatchData_reads_the_match_from_this_players_side()
    {
        var match = Match("bob", (1, "ROCK"));
        // bob is player2 in the dictionary, so the client role is 2.
        Assert.Equal(2, match.clientRole);
        Assert.True(match.BothJoined);
        Assert.Equal("ann", match.GetOpponentName());
        // From bob's side, his own stars are player2_stars (2) and the opponent's are
        // player1_stars (4).
        Assert.Equal((2, 4), (match.getStars(SIDE.PLAYER), match.getStars(SIDE.OPPONENT)));
        // The opponent is ann, so her layout string comes back as booleans.
        Assert.Equal("100010001", string.Concat(match.OpponentCardLayout.Select(b => b ? "1" : "0")));
        var move = match.OpponentsLastMove();
        Assert.Equal((1, TYPE.ROCK, 0), (move.id, move.type, move.position));
        Assert.Equal(new DateTime(2026, 1, 2, 3, 5, 0, DateTimeKind.Utc), match.LastMoveTime().ToUniversalTime());
        // A null start_date is read as DateTime.MinValue.
        Assert.Equal((MATCH_STATUS.ACTIVE, 2, DateTime.MinValue), (match.status, match.currentRound, match.startDate));
    }

    [Fact]
    public void The_last_result_follows_the_last_rounds_winner_and_this_players_role()
    {
        // Only the last round counts: its winner is 1, and ann is player 1, so the result is WIN.
        Assert.Equal(DECISION.WIN, Match("ann", (2, "ROCK"), (1, "ROCK")).GetLastResult());
        Assert.Equal(DECISION.LOSE, Match("bob", (1, "ROCK")).GetLastResult());
        Assert.Equal(DECISION.DRAW, Match("bob", (0, "PAPER")).GetLastResult());
        // With no rounds there is no result and no last move.
        var none = Match("bob");
        Assert.Equal(DECISION.NONE, none.GetLastResult());
        Assert.Same(CardData.NoCard, none.OpponentsLastMove());
    }

    [Fact]
    public void CardFunctions_reads_the_card_supply_from_the_chain_on_start()
    {
        var key = Nethereum.Signer.EthECKey.GenerateKey();
        Server.CreateUser("supply", key.GetPublicAddress(), "00");
        new GameObject("CardFunctions").AddComponent<CardFunctions>();
        // Waits until start has read a supply of 1000 for each type and at least 5 minted of every
        // type.
        Assert.True(Runner.RunUntil(() => CardFunctions.EachSupply == 1000 && CardFunctions.minted.Values.All(n => n >= 5), 15));
        // The total supply is the per-type supply minus what was minted, so 5 minted papers give
        // 995.
        Assert.Equal(1000 - CardFunctions.minted[TYPE.PAPER], CardFunctions.getTotalSupply(TYPE.PAPER));
    }
}
