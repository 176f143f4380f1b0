/*
 * Sets up public matches through two helpers. Waiting registers a game, places its cards and
 * queues it. Paired prepares a second game on Tokyo time before the first starts waiting, then
 * queues the second and waits until each game names the other as opponent. Tests then move cards
 * with drag commands, follow the other game's output for its placements, and read results from
 * screens, outputs, the server log and the profile's star count. Every game starts with 10 stars
 * and stakes 3 of them, which the star arcs show per round.
 */
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Public matches: one game waiting alone, or two games paired by the server stand-in.</summary>
[Collection("server")]
public class MatchTests
{
    static Game Waiting()
    {
        var game = Game.Registered();
        game.SelectCards();
        game.Do("click GameMenuController.NewMatchPressed", "click GameMenuController.PublicMatchPressed");
        Assert.True(game.Shows(Lang.Say("waiting_for_opponent")));
        return game;
    }

    /// <summary>Two games in one match's gameplay: the first waits when the second, on a clock 9 hours ahead of UTC, asks.</summary>
    static (Game, Game) Paired()
    {
        // Registering and card select come first, so the first game's wait spans only the second's
        // two clicks.
        var second = Game.Registered(timeZone: "Asia/Tokyo");
        second.SelectCards();
        var first = Waiting();
        second.Do("click GameMenuController.NewMatchPressed", "click GameMenuController.PublicMatchPressed");
        Assert.True(first.Shows("OpponentName  \"" + second.Name + "\""));
        Assert.True(second.Shows("OpponentName  \"" + first.Name + "\""));
        return (first, second);
    }

    [Fact]
    public void Two_games_play_a_public_match_round_by_round_to_the_result()
    {
        var (a, b) = Paired();
        using (a)
        using (b)
        {
            // The cards SelectCards put at zones 0, 4 and 8 give a one at those places of the
            // nine.
            Assert.Contains("Pos Array 100010001", a.Output);
            var screen = b.Screen();
            Assert.Equal(3, Regex.Matches(screen, "opponentGrid/Card\\(Clone\\)/cardBack").Count);
            // The round's 30 s count down on the server's clock, whatever the game's time zone.
            Assert.Matches("countdownClock  \"0:[1-3][0-9]\"", screen);
            // ROCK beats SCISSORS, PAPER beats ROCK, SCISSORS beat PAPER: the first player wins each round.
            var moves = new[] { ("0", "2", "SCISSORS"), ("0", "0", "ROCK"), ("0", "0", "PAPER") };
            // Each move gives a's card index, b's card index and the card a then sees b play. b
            // takes index 2, SCISSORS, in round 1, so its index 0 is ROCK and then PAPER; a's
            // index 0 runs ROCK, PAPER, SCISSORS.
            for (int round = 1; round <= 3; round++)
            {
                // Each game holds 4 - round cards before the round: 3, then 2, then 1.
                foreach (var game in new[] { a, b })
                    Assert.True(Game.Until(() => CardsInHand(game) == 4 - round, 10));
                Assert.Contains("RoundText  \"ROUND " + round + "\"", a.Screen());
                a.Do("drag playerGrid/Card(Clone)@" + moves[round - 1].Item1 + " playerPlace");
                // b's output logs a's placement with an id starting "-", one more line each round.
                Assert.True(Game.Until(() => Regex.Matches(b.Output, a.Name + " has placed Card id: -").Count == round, 10));
                b.Do("wait 0.5", "drag playerGrid/Card(Clone)@" + moves[round - 1].Item2 + " playerPlace");
                // The third round's messages give way to the result screen, so only rounds 1 and 2
                // are checked here.
                if (round < 3)
                {
                    Assert.True(a.Shows("GameMessage/message  \"" + Lang.Say("YOU WIN") + "\""));
                    Assert.Contains("opponentGrid/Card(Clone)/cardFace  sprite:" + moves[round - 1].Item3, a.Screen());
                    Assert.True(b.Shows("GameMessage/message  \"" + Lang.Say("YOU LOSE") + "\""));
                    // Both arcs start at the stake of 3 and one star moves per round: after round
                    // 2, b has 1 and a has 5.
                    Assert.Contains("playerStarArc/count  \"" + (3 - round) + "\"", b.Screen());
                    Assert.Contains("opponentStarArc/count  \"" + (3 + round) + "\"", b.Screen());
                }
            }
            Assert.True(a.Shows("ResultText  \"" + Lang.Say("YOU WIN") + "\"", 15));
            Assert.True(b.Shows("ResultText  \"" + Lang.Say("YOU LOSE") + "\"", 15));
            a.Do("click ResultController.Exit");
            // Waits for the game menu after Exit before card select is tried.
            Assert.True(a.Shows("GameMenu/Counter/rock  \"4\""));
            ChoosesCards(a);
        }
    }

    static int CardsInHand(Game game)
    {
        return Regex.Matches(game.Screen(), "playerGrid/Card\\(Clone\\)/cardFace").Count;
    }

    /// <summary>Card select takes a drop: the next match's cards can be chosen.</summary>
    static void ChoosesCards(Game game)
    {
        game.Do("click GameMenuController.OpenCardSelect", "wait 0.3", "drag ROCK DropZone(Clone)@0");
        Assert.Contains("selectionGrid/Card(Clone)/cardFace  sprite:ROCK", game.Screen());
    }

    static string Stars(Game game)
    {
        game.Do("click GameMenuController.OpenProfile");
        var stars = "";
        // The capture is "" until the stars appear, so Until keeps showing the screen for up to 5
        // s.
        Assert.True(Game.Until(() => (stars = Regex.Match(game.Screen(), "Profile/stars  \"(\\d+)\"").Groups[1].Value) != "", 5));
        // Returns to the game menu so callers continue from there.
        game.Do("click Profile.BackButton", "wait 0.3");
        return stars;
    }

    [Fact]
    public void Quitting_a_match_ends_it_for_both_players_and_forfeits_the_quitters_stars()
    {
        var (a, b) = Paired();
        using (a)
        using (b)
        {
            // Round 1 as in the full match: a's ROCK against b's SCISSORS, which a wins.
            a.Do("drag playerGrid/Card(Clone)@0 playerPlace");
            Assert.True(Game.Until(() => b.Output.Contains(a.Name + " has placed Card id: -"), 10));
            b.Do("wait 0.5", "drag playerGrid/Card(Clone)@2 playerPlace");
            Assert.True(Game.Until(() => CardsInHand(a) == 2, 10));
            a.Do("drag playerGrid/Card(Clone)@0 playerPlace", "click GameplayManager.quitMatch");
            // In its own output, a's placements carry real ids, two of them before the quit.
            Assert.Equal(2, Regex.Matches(a.Output, a.Name + " has placed Card id: \\d").Count);
            Assert.True(a.Shows("GameMenu/GameMode"));
            Assert.True(b.Shows("GameMenu/GameMode"));
            // Each staked 3 of 10; the winner takes the quitter's 4 match stars to its own 2.
            Assert.Equal("7", Stars(a));
            Assert.Equal("13", Stars(b));
            ChoosesCards(a);
        }
    }

    [Fact]
    public void Reentering_a_match_after_the_opponents_move_plays_the_round_on_and_quitting_its_row_forfeits_it()
    {
        var (a, b) = Paired();
        using (a)
        using (b)
        {
            a.Do("drag playerGrid/Card(Clone)@0 playerPlace");
            // b leaves before answering a's first card.
            b.Do("wait 0.5", "click GameplayManager.GoHome");
            Assert.True(b.Shows("GameMenu/GameMode"));
            b.Do("click GameMenuController.OpenActiveMatches");
            Assert.True(b.Shows("MatchListing(Clone)/opponentName  \"" + a.Name + "\""));
            b.Do("click MatchListing.EnterMatch");
            Assert.True(b.Shows("OpponentName  \"" + a.Name + "\""));
            // On reentry, b must have received a's earlier placement before it plays.
            Assert.True(Game.Until(() => b.Output.Contains(a.Name + " has placed Card id: -1,"), 10));
            // Index 2 is SCISSORS, so b loses to a's ROCK, which is now shown face up.
            b.Do("drag playerGrid/Card(Clone)@2 playerPlace");
            Assert.True(b.Shows("GameMessage/message  \"" + Lang.Say("YOU LOSE") + "\""));
            Assert.Contains("opponentGrid/Card(Clone)/cardFace  sprite:ROCK", b.Screen());
            Assert.True(a.Shows("GameMessage/message  \"" + Lang.Say("YOU WIN") + "\""));
            Assert.True(Game.Until(() => CardsInHand(b) == 2, 10));
            Assert.Contains("RoundText  \"ROUND 2\"", b.Screen());
            b.Do("drag playerGrid/Card(Clone)@0 playerPlace");
            Assert.True(Game.Until(() => Regex.Matches(a.Output, b.Name + " has placed Card id: -").Count == 2, 10));
            // Quitting from the row, after going home again, forfeits the match.
            b.Do("click GameplayManager.GoHome", "click GameMenuController.OpenActiveMatches");
            Assert.True(b.Shows("MatchListing(Clone)/opponentName"));
            b.Do("click MatchListing.QuitMatch");
            Assert.True(a.Shows("GameMenu/GameMode"));
            // The list is opened afresh, and the quit match has no row.
            b.Do("click GameMenuController.ShowGamemode", "click GameMenuController.OpenActiveMatches", "wait 0.5");
            Assert.DoesNotContain("MatchListing(Clone)", b.Screen());
            // Each staked 3 of 10; the winner of round 1 takes the quitter's 2 match stars to its own 4.
            Assert.Equal("13", Stars(a));
            Assert.Equal("7", Stars(b));
        }
    }

    [Fact]
    public void An_activated_AI_places_the_opponents_card()
    {
        var (a, b) = Paired();
        using (a)
        using (b)
        {
            // a's output logs a placement under b's name, though b is sent no command.
            a.Do("click AIOpponent.Activate true");
            Assert.True(Game.Until(() => a.Output.Contains(b.Name + " has placed Card id: -"), 40));
        }
    }

    [Fact]
    public void Waiting_for_an_opponent_times_out_to_a_retry_that_waits_again()
    {
        // Ready before Waiting but queued only after the retry, so the first wait finds no
        // opponent and times out.
        var second = Game.Registered();
        second.SelectCards();
        using (second)
        using (var game = Waiting())
        {
            Assert.True(game.Shows(Lang.Say("no_opponent_body"), 15));
            Assert.Contains("optionButton1/text  \"" + Lang.Say("RETRY") + "\"", game.Screen());
            // Option 1 is the RETRY button, which queues the game again.
            game.Do("click Modal.ChooseOption 1");
            var screen = game.Screen();
            Assert.Contains(Lang.Say("waiting_for_opponent"), screen);
            Assert.DoesNotContain(Lang.Say("no_opponent_body"), screen);
            second.Do("click GameMenuController.NewMatchPressed", "click GameMenuController.PublicMatchPressed");
            Assert.True(game.Shows("OpponentName  \"" + second.Name + "\""));
        }
    }

    [Fact]
    public void Active_matches_list_a_row_per_match_and_a_row_quits_its_match()
    {
        using (var game = Waiting())
        {
            var screen = game.Screen();
            // A waiting match lists waiting_to_start as its start date and 3 rounds.
            Assert.Contains("MatchListing(Clone)/startDate  \"" + Lang.Say("waiting_to_start") + "\"", screen);
            Assert.Contains("MatchListing(Clone)/rounds  \"3\"", screen);
            game.Do("click MatchListing.QuitMatch", "wait 0.3");
            Assert.DoesNotContain("MatchListing(Clone)", game.Screen());
            // The server log records the end under the player's name.
            Assert.Contains("End_Game (" + game.Name + ")", Server.Log);
            // The quit match stays out of the list, and its stake comes back.
            game.Do("click GameMenuController.OpenActiveMatches", "wait 0.5");
            Assert.DoesNotContain("MatchListing(Clone)", game.Screen());
            // 10 stars: the 3 staked come back.
            Assert.Equal("10", Stars(game));
            Assert.DoesNotContain("Exception", game.Output);
        }
    }

    [Fact]
    public void Starting_the_next_match_opens_its_gameplay()
    {
        using (var game = Waiting())
        {
            // StartMatch opens gameplay without an opponent, showing the player's own name.
            game.Do("click GameMenuController.StartMatch");
            Assert.True(game.Shows("PlayerName  \"" + game.Name + "\""));
            game.Do("click GameplayManager.GoHome");
        }
    }
}
