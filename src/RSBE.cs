using System;

/// <summary>
/// Game-wide enums and constants (Rock, Scissors, Paper... and the rest) with their conversions.
/// </summary>
public static class RSBE
{
    public enum TYPE { NONE, ROCK, PAPER, SCISSORS }
    public enum SIDE { PLAYER, OPPONENT }
    public enum MATCH_STATUS { NONE, WAITING, SETUP, ACTIVE, BETWEEN_ROUNDS, OVER }
    public enum MATCH_TYPE { SHORT }
    public enum DECISION { NONE, WIN, LOSE, DRAW }
    public enum AUCTION { ENGLISH, DUTCH }

    public const int cardGridSize = 9;
    public const int PASSWORD_MIN_LENGTH = 5;

    public static readonly string[] CardStringTypes = { "ROCK", "PAPER", "SCISSORS" };

    public static string TypeToName(TYPE type)
    {
        return type.ToString();
    }

    /// <summary>
    /// "ROCK", "PAPER" or "SCISSORS" (any case); anything else is NONE.
    /// </summary>
    public static TYPE NameToType(string name)
    {
        TYPE type;
        return Enum.TryParse(name, true, out type) ? type : TYPE.NONE;
    }

    /// <summary>
    /// The card type number used on the chain.
    /// </summary>
    public static int TypeToInt(TYPE type)
    {
        switch (type)
        {
            case TYPE.ROCK: return 1;
            case TYPE.PAPER: return 2;
            case TYPE.SCISSORS: return 3;
            default: return 0;
        }
    }

    /// <summary>
    /// The name the server uses for a match type, e.g. "short".
    /// </summary>
    public static string MatchTypeToString(MATCH_TYPE type)
    {
        return type.ToString().ToLower();
    }

    public static MATCH_TYPE StringToMatchType(string type)
    {
        MATCH_TYPE matchType;
        return Enum.TryParse(type, true, out matchType) ? matchType : MATCH_TYPE.SHORT;
    }

    public static string MatchTypeAndRulesString(MATCH_TYPE type, string rules)
    {
        string typeName = MatchTypeToString(type);
        return string.IsNullOrEmpty(rules) ? typeName : typeName + " - " + rules;
    }

    public static int AuctionTypeToInt(AUCTION auction)
    {
        switch (auction)
        {
            case AUCTION.ENGLISH: return 1;
            case AUCTION.DUTCH: return 2;
            default: return 0;
        }
    }
}
