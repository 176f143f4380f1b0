/*
 * Checks the main menu's login, quick login, password reset, registration and logout. Restarted
 * quits a registered game and starts a new process on the same data file, so the stored user is
 * there on the next start; Login fills the form and answers the save prompt. RequestReset drives
 * the reset request and reads the mailed code from the shared server's log. Tests check validation
 * texts, the data file's JSON and server log entries.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The main menu's jobs, typed into the example as a player would, against the server stand-in.</summary>
[Collection("server")]
public class MenuTests
{
    static string Email(Game game)
    {
        return game.Name + "@example.com";
    }

    /// <summary>A stored user's game, restarted on the main menu's login form.</summary>
    static Game Restarted(Game registered)
    {
        // The old process must quit first so the new one opens the data file it left; the name is
        // copied because a new Game has none.
        registered.Dispose();
        var game = new Game(registered.Data) { Name = registered.Name };
        game.Do("click MainMenuController.ShowMenu LoginMenu");
        return game;
    }

    static void Login(Game game, string password, int saveChoice)
    {
        // saveChoice answers the save prompt: after choice 1 the next start offers quick login;
        // other tests pick 2.
        game.Do("type LoginMenu/email " + Email(game), "type LoginMenu/password " + password, "click LoginMenu.LoginPressed",
            "click Modal.ChooseOption " + saveChoice, "click Modal.Close");
    }

    [Fact]
    public void Login_checks_the_form_then_opens_the_game_menu_with_the_player()
    {
        using (var game = Restarted(Game.Registered()))
        {
            // Each row holds the typed email, the password and the expected message: "ab" gives
            // username_length_error, "no-at-sign" gives email_invalid, and a valid email with
            // "abc" gives password_length_error.
            foreach (var (email, password, message) in new[] { ("ab", "secret1", "username_length_error"),
                ("no-at-sign", "secret1", "email_invalid"), (Email(game), "abc", "password_length_error") })
            {
                game.Do("type LoginMenu/email " + email, "type LoginMenu/password " + password, "click LoginMenu.LoginPressed");
                Assert.Contains("validationMessage  \"" + Lang.Say(message) + "\"", game.Screen());
            }
            Login(game, "secret1", 2);
            // A successful login reaches the game menu with paper at 5.
            Assert.True(game.Shows("GameMenu/Counter/paper  \"5\""));
            Assert.Contains("GameMenu/GameMode", game.Screen());
        }
    }

    [Fact]
    public void Saved_password_shows_the_version_and_quick_login_which_signs_in()
    {
        var first = Restarted(Game.Registered());
        Assert.Contains("version  \"Example Studio - Version 1.0.0\"", first.Screen());
        // Before any password is saved, there is no quick login.
        Assert.DoesNotContain("QuickLoginButton", first.Screen());
        Login(first, "secret1", 1);
        Assert.True(first.Shows("GameMenu/Counter"));
        first.Dispose();
        // Same data file and no login form opened: quick login is offered straight away.
        using (var game = new Game(first.Data))
        {
            Assert.Contains("QuickLoginButton", game.Screen());
            game.Do("click MainMenuController.QuickLogin");
            Assert.True(game.Shows("GameMenu/Counter/rock  \"5\""));
        }
    }

    static string RequestReset(Game game)
    {
        game.Do("type LoginMenu/email " + Email(game), "type LoginMenu/password x");
        Assert.DoesNotContain("resetButton", game.Screen());
        // The field name alone, with nothing after it, empties the password, and only then is the
        // reset button shown.
        game.Do("type LoginMenu/password ");
        Assert.Contains("resetButton", game.Screen());
        game.Do("click LoginMenu.ResetPressed");
        Assert.Contains(Lang.Say("reset_message") + Email(game), game.Screen());
        // Option 2 confirms the reset prompt that names the email.
        game.Do("click Modal.ChooseOption 2");
        Assert.True(game.Shows(Lang.Say("reset_confirmation")));
        // Yields "" if no mail line matched, which the NotEqual in
        // Password_reset_request_mails_a_code catches.
        return Regex.Match(Server.Log, "mail to " + Email(game) + ": password reset code (\\d+)").Groups[1].Value;
    }

    [Fact]
    public void Password_reset_request_mails_a_code()
    {
        using (var game = Restarted(Game.Registered()))
            Assert.NotEqual("", RequestReset(game));
    }

    [Fact]
    public void Reset_confirmation_sets_the_new_password_for_signin_on_a_device_with_no_stored_user()
    {
        var registered = Game.Registered();
        registered.Dispose();
        // No data argument means a new data file, so this device holds no stored user; Name is set
        // only for Email.
        using (var game = new Game { Name = registered.Name })
        {
            game.Do("click MainMenuController.ShowMenu LoginMenu");
            var code = RequestReset(game);
            game.Do("click Modal.Close", "click MainMenuController.ShowMenu ResetMenu", "type ResetMenu/newPassword newpass1",
                "type ResetMenu/passwordRepeat newpass1", "click ResetController.submitPressed");
            Assert.Contains(Lang.Say("reset_code_empty"), game.Screen());
            // The mailed code with six zeros in front differs from it and is refused.
            game.Do("type ResetMenu/verifyCode 000000" + code, "click ResetController.submitPressed");
            Assert.True(game.Shows(Lang.Say("reset_failed")));
            game.Do("type ResetMenu/verifyCode " + code, "click ResetController.submitPressed");
            Assert.True(game.Shows(Lang.Say("reset_success")));
            game.Do("click MainMenuController.ShowMenu LoginMenu");
            // The new password now signs in.
            Login(game, "newpass1", 2);
            Assert.True(game.Shows("GameMenu/Counter"));
        }
    }

    [Fact]
    public void Registration_checks_the_form_then_makes_a_wallet_and_the_user()
    {
        using (var game = new Game())
        {
            // A two-letter username is refused before the other fields are filled.
            game.Do("click MainMenuController.OpenRegistration false", "click Modal.ChooseOption 2", "click Modal.Close",
                "type RegisterMenu/username ab", "click RegisterMenu.Register");
            Assert.Contains(Lang.Say("username_length_error"), game.Screen());
            game.Do("type RegisterMenu/username reguser", "type RegisterMenu/email reguser@example.com",
                "type RegisterMenu/password secret1", "type RegisterMenu/passwordRepeat secret2", "click RegisterMenu.Register");
            Assert.Contains(Lang.Say("password_mismatch"), game.Screen());
            game.Do("type RegisterMenu/passwordRepeat secret1", "click RegisterMenu.Register");
            Assert.True(game.Shows("GameMenu/Counter/scissors  \"5\"", 30));
            // The data file holds the new wallet's address: 0x followed by 40 hex digits.
            Assert.Matches("\"walletAddress\": \"0x[0-9a-fA-F]{40}\"", File.ReadAllText(game.Data));
        }
    }

    [Fact]
    public void Back_during_registration_aborts_the_wallet_creation()
    {
        using (var game = new Game())
        {
            // Back is pressed right after Register, then 2 s pass for the creation to stop.
            game.Do("click MainMenuController.OpenRegistration false", "click Modal.ChooseOption 2", "click Modal.Close",
                "type RegisterMenu/username abortuser", "type RegisterMenu/email abortuser@example.com",
                "type RegisterMenu/password secret1", "type RegisterMenu/passwordRepeat secret1", "click RegisterMenu.Register",
                "click RegisterMenu.BackButtonPressed", "wait 2");
            Assert.Contains("Abort wallet creation", game.Output);
            Assert.Contains("LogRegWindow/Main/Register", game.Screen());
            // The server never saw the user, so no account was made.
            Assert.DoesNotContain("abortuser", Server.Log);
            // Registering again makes the wallet the aborted creation did not.
            game.Do("click MainMenuController.OpenRegistration false", "click Modal.ChooseOption 2", "click Modal.Close",
                "type RegisterMenu/username abortuser", "type RegisterMenu/email abortuser@example.com",
                "type RegisterMenu/password secret1", "type RegisterMenu/passwordRepeat secret1", "click RegisterMenu.Register");
            Assert.True(game.Shows("GameMenu/Counter/rock  \"5\"", 30));
            // The address is followed by a private key of 0x and 64 lowercase hex digits.
            Assert.Matches("\"walletAddress\": \"0x[0-9a-fA-F]{40}\",\\s*\"privateKey\": \"0x[0-9a-f]{64}\"", File.ReadAllText(game.Data));
        }
    }

    [Fact]
    public void Registration_with_an_existing_wallet_opens_its_menu()
    {
        using (var game = new Game())
        {
            // true opens the menu for an existing wallet instead of the form.
            game.Do("click MainMenuController.OpenRegistration true");
            Assert.Contains("LogRegWindow/CryptoRegMenu", game.Screen());
        }
    }

    [Fact]
    public void Replacing_the_stored_user_shows_the_keys_then_wipes_it()
    {
        using (var game = Game.Registered())
        {
            // Logging out keeps the stored user, so registration first asks about it.
            game.Do("click Menu.OpenModalMenu", "click ModalMenu.LogOutPressed", "wait 0.3", "click MainMenuController.OpenRegistration false");
            Assert.Contains("Existing User: " + game.Name, game.Screen());
            game.Do("click Modal.ChooseOption 2");
            var screen = game.Screen();
            Assert.Contains("Keys Will Be Replaced", screen);
            Assert.Contains("KeyOutput/authentication/placeholder  \"PASSWORD FOR " + game.Name, screen);
            // The second option 2 wipes the stored user: the data file's username becomes empty
            // and the wallet prompt returns.
            game.Do("click Modal.ChooseOption 2");
            Assert.Contains(Lang.Say("new_or_existing_wallet"), game.Screen());
            Assert.Contains("\"username\": \"\"", File.ReadAllText(game.Data));
        }
    }

    [Fact]
    public void Modal_menu_logs_out_and_opens_the_tutorial_whose_home_returns()
    {
        using (var game = Game.Registered())
        {
            game.Do("click Menu.OpenModalMenu", "click ModalMenu.TutorialPressed", "wait 0.3");
            Assert.Contains("Tutorial/TutorialController", game.Screen());
            game.Do("click TutorialController.HomePressed");
            Assert.True(game.Shows("GameMenu/GameMode"));
            game.Do("click Menu.OpenModalMenu", "click ModalMenu.LogOutPressed");
            Assert.True(game.Shows("MainMenu/LogRegWindow/Main"));
            // The server log records the logoff under the player's name.
            Assert.Contains("logoff (" + game.Name + ")", Server.Log);
            // Another account signs in on the same game: the player is that account's.
            var other = game.Name + "b";
            // The public key is just "0x" followed by the name, not a 40-digit address.
            Server.CreateUser(other, "0x" + other, Hasher.Hash("secret2"));
            game.Do("click MainMenuController.ShowMenu LoginMenu", "type LoginMenu/email " + other + "@example.com",
                "type LoginMenu/password secret2", "click LoginMenu.LoginPressed", "click Modal.ChooseOption 2", "click Modal.Close");
            Assert.True(game.Shows("GameMenu/Counter"));
            game.Do("key BackQuote", "wait 0.1");
            // The debug panel's player entry names the new account.
            Assert.Contains("[player, Player " + other + " ", game.Screen());
        }
    }

    [Fact]
    public void Backquote_toggles_the_debug_panel_with_watched_values()
    {
        using (var game = Game.Registered())
        {
            Assert.DoesNotContain("DebugPanel/panel", game.Screen());
            // The first BackQuote shows the panel with its watched values; the second hides it.
            game.Do("key BackQuote", "wait 0.1");
            Assert.Contains("[Next Card Selection Count,", game.Screen());
            game.Do("key BackQuote", "wait 0.1");
            Assert.DoesNotContain("DebugPanel/panel", game.Screen());
        }
    }
}
