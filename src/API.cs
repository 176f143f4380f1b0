/*
 * Builds the server endpoint URLs that requests are sent to, each being the base address
 * Static.serverUrl followed by a path under /app. Most are static readonly fields, computed once
 * when the class is first used, so they keep the base address held at that moment. USER_DATA and
 * the four builder methods compute their result on each call, so they pick up the current wallet
 * address or argument.
 */
using UnityEngine;

namespace Roshambo.Networking.API
{
    public static class API
    {

        public static readonly string SIGNIN = Static.serverUrl + "/app/signin";

        public static readonly string CREATE_WALLET = Static.serverUrl + "/app/register/createWallet";

        public static readonly string CREATE_USER = Static.serverUrl + "/app/register/createUser";

        public static readonly string MARKET_ALL_ITEMS = Static.serverUrl + "/app/bidding/getallItems";

        public static readonly string MARKET_SELL = Static.serverUrl + "/app/bidding/sellitem";

        public static readonly string MARKET_BUY = Static.serverUrl + "/app/bidding/buyitem";

        public static readonly string REPLENISH = Static.serverUrl + "/app/replenish";

        static readonly string user_data = Static.serverUrl + "/app/";

        /// <summary>
        /// Recomputed on every read, so it follows the current Static.walletAddress, and it logs
        /// the request target each time.
        /// </summary>
        public static string USER_DATA
        {
            get
            {
                Debug.Log("User Data Req: " + Static.serverUrl + " / app / " + Static.walletAddress);
                return Static.serverUrl + "/app/" + Static.walletAddress;
            }
        }

        public static readonly string FIND_USER = Static.serverUrl + "/app/noti/findUser";

        /// <summary>
        /// Shared prefix for the four builder methods below; FORGOT_PASSWORD holds the same text.
        /// </summary>
        static readonly string REGISTER = Static.serverUrl + "/app/register/";

        public static readonly string FORGOT_PASSWORD = Static.serverUrl + "/app/register/";

        public static readonly string RESET_PASSWORD = Static.serverUrl + "/app/register/reset";

        public static string CardsAndStars()
        {
            return REGISTER + Static.walletAddress;
        }

        /// <summary>
        /// The argument is appended as is, with no escaping: ForgotUser("abc") gives serverUrl +
        /// "/app/register/abc".
        /// </summary>
        public static string ForgotUser(string username)
        {
            return REGISTER + username;
        }

        public static string Show(string show)
        {
            return REGISTER + show;
        }
        public static string Reset(string reset)
        {
            return REGISTER + reset;
        }
    }
}
