using System.Collections.Generic;

/// <summary>
/// English texts by key; an unknown key is shown as itself.
/// </summary>
public static class Lang
{
    private static readonly Dictionary<string, string> english = new Dictionary<string, string>
    {
        { "OK", "OK" },
        { "SAVE", "SAVE" },
        { "DONT SAVE", "DON'T SAVE" },
        { "Save Password", "Save Password" },
        { "save_pw_body", "Save your password on this device for quick login?" },
        { "Cancel", "Cancel" },
        { "CANCEL", "CANCEL" },
        { "Reset", "Reset" },
        { "RETRY", "RETRY" },
        { "EXISTING", "EXISTING" },
        { "CREATE NEW", "CREATE NEW" },
        { "REGISTRATION", "REGISTRATION" },
        { "new_or_existing_wallet", "Use an existing crypto wallet or create a new one?" },
        { "username_length_error", "Username must be at least 3 characters long." },
        { "email_empty", "Please enter an email address." },
        { "email_invalid", "Please enter a valid email address." },
        { "password_length_error", "Password must be at least 5 characters long." },
        { "password_mismatch", "Passwords do not match." },
        { "password_fail", "Wrong password for " },
        { "creating_wallet", "Creating your wallet..." },
        { "reg_new_wallet_success", "Registration successful." },
        { "reg_failed", "Registration failed." },
        { "reg_failed_network", "Registration failed: network error." },
        { "login_success", "Login successful." },
        { "login_failed", "Login failed." },
        { "catchall_error", "Something went wrong, please try again." },
        { "reset_header", "Password Reset" },
        { "reset_message", "Send a password reset code to " },
        { "reset_confirmation", "A reset code has been sent to your email." },
        { "reset_code_empty", "Please enter the reset code." },
        { "reset_success", "Your password has been reset." },
        { "reset_failed", "The password could not be reset." },
        { "crypto_wallet", "Crypto Wallet" },
        { "no_cards_selected_header", "No Cards Selected" },
        { "no_cards_selected", "Select your cards for the next match first." },
        { "not_enough_stars_header", "Not Enough Stars" },
        { "not_enough_stars_body", "Stars needed for a public match: " },
        { "star_transfer_message", "Transferring stars..." },
        { "star_transfer_fail_header", "Star Transfer Failed" },
        { "star_transfer_fail_body", "The stars could not be transferred." },
        { "waiting_for_opponent", "Waiting for the opponent..." },
        { "no_opponent_header", "No Opponent" },
        { "no_opponent_body", "The opponent has not joined yet." },
        { "waiting_to_start", "Waiting to start" },
        { "round", "Round" },
        { "rounds", " rounds" },
        { "Complete", "Complete" },
        { "YOU WIN", "YOU WIN" },
        { "YOU LOSE", "YOU LOSE" },
        { "DRAW", "DRAW" },
    };

    public static string Say(string key)
    {
        string text;
        return english.TryGetValue(key, out text) ? text : key;
    }
}
