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

    /// <summary>Two games in one match's gameplay, the first one waiting when the second asks.</summary>
    static (Game, Game) Paired()
    {
        var second = Game.Registered();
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
            Assert.Contains("Pos Array 100010001", a.Output);
            var screen = b.Screen();
            Assert.Equal(3, Regex.Matches(screen, "opponentGrid/Card\\(Clone\\)/cardBack").Count);
            Assert.Matches("countdownClock  \"0:[0-3][0-9]\"", screen);
            // ROCK beats SCISSORS, PAPER beats ROCK, SCISSORS beat PAPER: the first player wins each round.
            var moves = new[] { ("0", "2", "SCISSORS"), ("0", "0", "ROCK"), ("0", "0", "PAPER") };
            for (int round = 1; round <= 3; round++)
            {
                foreach (var game in new[] { a, b })
                    Assert.True(Game.Until(() => Regex.Matches(game.Screen(), "playerGrid/Card\\(Clone\\)/cardFace").Count == 4 - round, 10));
                Assert.Contains("RoundText  \"ROUND " + round + "\"", a.Screen());
                a.Do("drag playerGrid/Card(Clone)@" + moves[round - 1].Item1 + " playerPlace");
                Assert.True(Game.Until(() => Regex.Matches(b.Output, a.Name + " has placed Card id: -").Count == round, 10));
                b.Do("wait 0.5", "drag playerGrid/Card(Clone)@" + moves[round - 1].Item2 + " playerPlace");
                if (round < 3)
                {
                    Assert.True(a.Shows("GameMessage/message  \"" + Lang.Say("YOU WIN") + "\""));
                    Assert.Contains("opponentGrid/Card(Clone)/cardFace  sprite:" + moves[round - 1].Item3, a.Screen());
                    Assert.True(b.Shows("GameMessage/message  \"" + Lang.Say("YOU LOSE") + "\""));
                    Assert.Contains("playerStarArc/count  \"" + (3 - round) + "\"", b.Screen());
                    Assert.Contains("opponentStarArc/count  \"" + (3 + round) + "\"", b.Screen());
                }
            }
            Assert.True(a.Shows("ResultText  \"" + Lang.Say("YOU WIN") + "\"", 15));
            Assert.True(b.Shows("ResultText  \"" + Lang.Say("YOU LOSE") + "\"", 15));
            a.Do("click ResultController.Exit");
            Assert.True(a.Shows("GameMenu/Counter/rock  \"4\""));
        }
    }

    [Fact]
    public void Quitting_a_match_ends_it_for_both_players()
    {
        var (a, b) = Paired();
        using (a)
        using (b)
        {
            a.Do("click GameplayManager.quitMatch");
            Assert.True(a.Shows("GameMenu/GameMode"));
            Assert.True(b.Shows("GameMenu/GameMode"));
        }
    }

    [Fact]
    public void Going_home_leaves_gameplay_and_the_matchs_row_enters_it_again()
    {
        var (a, b) = Paired();
        using (a)
        using (b)
        {
            a.Do("click GameplayManager.GoHome");
            Assert.True(a.Shows("GameMenu/GameMode"));
            a.Do("click GameMenuController.OpenActiveMatches");
            Assert.True(a.Shows("MatchListing(Clone)/opponentName  \"" + b.Name + "\""));
            a.Do("click MatchListing.EnterMatch");
            Assert.True(a.Shows("OpponentName  \"" + b.Name + "\""));
        }
    }

    [Fact]
    public void An_activated_AI_places_the_opponents_card()
    {
        var (a, b) = Paired();
        using (a)
        using (b)
        {
            a.Do("click AIOpponent.Activate true");
            Assert.True(Game.Until(() => a.Output.Contains(b.Name + " has placed Card id: -"), 40));
        }
    }

    [Fact]
    public void Waiting_for_an_opponent_times_out_to_a_retry_dialog()
    {
        using (var game = Waiting())
        {
            Assert.True(game.Shows(Lang.Say("no_opponent_body"), 15));
            Assert.Contains("optionButton1/text  \"" + Lang.Say("RETRY") + "\"", game.Screen());
            game.Do("click Modal.ChooseOption 2", "click Modal.Close", "click GameMenuController.OpenActiveMatches", "click MatchListing.QuitMatch");
        }
    }

    [Fact]
    public void Active_matches_list_a_row_per_match_and_a_row_quits_its_match()
    {
        using (var game = Waiting())
        {
            var screen = game.Screen();
            Assert.Contains("MatchListing(Clone)/startDate  \"" + Lang.Say("waiting_to_start") + "\"", screen);
            Assert.Contains("MatchListing(Clone)/rounds  \"3\"", screen);
            game.Do("click MatchListing.QuitMatch", "wait 0.3");
            Assert.DoesNotContain("MatchListing(Clone)", game.Screen());
            Assert.Contains("leave_match (" + game.Name + ")", Server.Log);
        }
    }

    [Fact]
    public void Starting_the_next_match_opens_its_gameplay()
    {
        using (var game = Waiting())
        {
            game.Do("click GameMenuController.StartMatch");
            Assert.True(game.Shows("PlayerName  \"" + game.Name + "\""));
            game.Do("click GameplayManager.GoHome");
        }
    }
}
