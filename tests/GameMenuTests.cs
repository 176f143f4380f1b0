/*
 * Checks the game menu by registering a fresh user per test through Game.Registered, typing
 * commands and reading the screen, the game's output or the shared server's log. The expected
 * numbers follow from a new user's start: five of each card on the counters, 10 stars and a
 * balance of 10. Tests that stake stars first move them away with test transfers, each of which
 * leaves the profile one star lower.
 */
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The game menu's jobs: card select, profile, marketplace and the checks before a match.</summary>
[Collection("server")]
public class GameMenuTests
{
    [Fact]
    public void New_match_without_selected_cards_sends_the_player_to_card_select()
    {
        using (var game = Game.Registered())
        {
            // A new user has no cards placed, so the match is refused and card select opens
            // instead.
            game.Do("click GameMenuController.NewMatchPressed", "wait 0.3");
            var screen = game.Screen();
            Assert.Contains(Lang.Say("no_cards_selected"), screen);
            Assert.Contains("CardSelect/selectionGrid", screen);
        }
    }

    [Fact]
    public void Card_select_places_a_card_per_drop_and_a_long_press_returns_it()
    {
        using (var game = Game.Registered())
        {
            // The second ROCK lands on the occupied zone 0 and is not placed: rock drops from 5 to
            // 4 only once, paper drops to 4, and two card faces remain.
            game.Do("click GameMenuController.OpenCardSelect", "wait 0.3", "drag ROCK DropZone(Clone)@0", "drag ROCK DropZone(Clone)@0",
                "drag PAPER DropZone(Clone)@4");
            var screen = game.Screen();
            Assert.Contains("Counter/rock  \"4\"", screen);
            Assert.Contains("Counter/paper  \"4\"", screen);
            Assert.Equal(2, Regex.Matches(screen, "selectionGrid/Card\\(Clone\\)/cardFace").Count);
            // Holding the grid's second card for 1.3 s returns it; the asserts show it is the
            // PAPER card, whose counter goes back to 5.
            game.Do("hold selectionGrid/Card(Clone)@1 1.3");
            screen = game.Screen();
            Assert.Contains("Counter/paper  \"5\"", screen);
            Assert.Single(Regex.Matches(screen, "selectionGrid/Card\\(Clone\\)/cardFace"));
        }
    }

    [Fact]
    public void Public_match_needs_three_stars_and_a_stake_the_chain_takes()
    {
        using (var game = Game.Registered())
        {
            game.Do("click GameMenuController.OpenProfile", "wait 0.5");
            // Eight transfers, a second apart, leave the chain with 2 of the 10 stars.
            for (int i = 0; i < 8; i++)
                game.Do("click Profile.TestTransfer", "wait 1");
            game.Do("click Profile.BackButton", "wait 0.3");
            game.SelectCards();
            // The game still counts 10 stars; the chain, with 2, refuses the stake.
            game.Do("click GameMenuController.PublicMatchPressed");
            Assert.True(game.Shows(Lang.Say("star_transfer_fail_body")));
            // No "Pos Array" line appears, which the paired matches in MatchTests print, so play
            // never began.
            Assert.DoesNotContain("Pos Array", game.Output);
            // The unpaid match is cancelled without giving stars back.
            game.Do("click Modal.Close", "click MatchListing.QuitMatch", "wait 0.3", "click GameMenuController.OpenProfile");
            // After the cancel, the profile reads 2, not the 10 the game held.
            Assert.True(game.Shows("Profile/stars  \"2\""));
            game.Do("click Profile.BackButton", "wait 0.3");
            game.Do("click GameMenuController.PublicMatchPressed");
            Assert.Contains(Lang.Say("not_enough_stars_body") + "3", game.Screen());
        }
    }

    [Fact]
    public void Profile_shows_the_account_with_balance_from_the_chain_and_stars_from_the_server()
    {
        using (var game = Game.Registered())
        {
            game.Do("click GameMenuController.OpenProfile");
            // Shows waits for the chain's balance before the rest of the profile is read; the
            // address must be 0x followed by 40 hex digits.
            Assert.True(game.Shows("Profile/balance  \"10\""));
            var screen = game.Screen();
            Assert.Contains("Profile/username  \"" + game.Name + "\"", screen);
            Assert.Contains("Profile/email  \"" + game.Name + "@example.com\"", screen);
            Assert.Matches("Profile/pubAddress  \\[0x[0-9a-fA-F]{40}\\]", screen);
            Assert.Contains("Profile/stars  \"10\"", screen);
            game.Do("click Profile.MenuButton");
            Assert.Contains("Main/Modal/Menu", game.Screen());
            game.Do("click Modal.Close", "click Profile.BackButton");
            Assert.True(game.Shows("GameMenu/GameMode"));
        }
    }

    [Fact]
    public void Copying_the_address_shows_the_clipboard_mark()
    {
        using (var game = Game.Registered())
        {
            game.Do("click GameMenuController.OpenProfile", "click Profile.ClickOnPublicKey");
            Assert.Contains("Clipboard(Clone)  ClipboardNotify", game.Screen());
            game.Do("wait 1.6");
            Assert.DoesNotContain("Clipboard(Clone)", game.Screen());
        }
    }

    [Fact]
    public void Keys_are_shown_only_behind_the_password()
    {
        using (var game = Game.Registered())
        {
            game.Do("click GameMenuController.OpenProfile", "click Profile.ViewKeys", "type authentication/password wrong1",
                "click KeyOutputManager.RevealPressed");
            // A wrong password puts password_fail followed by the user's name in the field's
            // placeholder and reveals no keys.
            Assert.True(game.Shows("placeholder  \"" + Lang.Say("password_fail") + game.Name));
            Assert.DoesNotContain("keyoutContainer", game.Screen());
            game.Do("type authentication/password secret1", "click KeyOutputManager.RevealPressed");
            Assert.True(game.Shows("keyoutContainer/privateKey  [0x"));
            game.Do("click KeyOutputManager.ClickField privateKey");
            Assert.Contains("privateKey/Clipboard(Clone)", game.Screen());
        }
    }

    [Fact]
    public void Test_transfer_sends_a_star_on_the_chain()
    {
        using (var game = Game.Registered())
        {
            game.Do("click GameMenuController.OpenProfile", "click Profile.TestTransfer", "wait 2", "click Profile.BackButton",
                "wait 0.3", "click GameMenuController.OpenProfile");
            // Reopening the profile rereads the stars: one transfer takes 10 to 9.
            Assert.True(game.Shows("Profile/stars  \"9\""));
        }
    }

    [Fact]
    public void Test_signing_signs_offline()
    {
        using (var game = Game.Registered())
        {
            game.Do("click GameMenuController.OpenProfile", "click Profile.TestSigning", "wait 1");
            Assert.Matches("Predicted transaction hash: [0-9a-f]{64}", game.Output);
        }
    }

    [Fact]
    public void Test_replenish_tops_the_stars_up()
    {
        using (var game = Game.Registered())
        {
            game.Do("click GameMenuController.OpenProfile", "click Profile.TestTransfer", "wait 2", "click Profile.TestReplenish", "wait 1");
            // The server answers the replenish with 201 and 10 stars, which the game prints in
            // exactly this text.
            Assert.Contains("Replensih Request : 201 => {\"stars\":10}", game.Output);
        }
    }

    [Fact]
    public void Buying_a_card_from_the_admin_adds_it_to_the_refreshed_user_data_and_a_listing_reaches_the_market()
    {
        using (var game = Game.Registered())
        {
            // Buys card 3 from the admin, lists token 1 for 100 as a DUTCH auction and refreshes
            // the user data.
            game.Do("click GameMenuController.OpenMarketPlace", "click MarketFunctions.BuyCardFromAdmin 3", "wait 3",
                "click MarketFunctions.PutTokenForAuction 1 100 DUTCH", "click ServerManager.RefreshUserdata", "wait 1");
            // The server log must show the listing, with the auction type as RSBE.AuctionTypeToInt
            // gives it.
            Assert.True(Game.Until(() => Server.Log.Contains("contract enlist_token_for_auction(1, 100, " + RSBE.AuctionTypeToInt(RSBE.AUCTION.DUTCH) + ")"), 5));
            Assert.Contains("callback: True", game.Output);
            Assert.DoesNotContain("error:", game.Output);
            var data = Regex.Match(game.Output, "User Data JSON: .*\"SCISSORS\":\\[([0-9,]*)\\]").Groups[1].Value;
            // Six ids is one more than a new user's five scissors; with no match the value is "",
            // which splits into 1.
            Assert.Equal(6, data.Split(',').Length);
        }
    }
}
