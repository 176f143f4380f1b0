/*
 * Reads card supply figures from a blockchain contract and caches them in static fields for the
 * rest of the game. Two query coroutines each bump a shared routinesRunning counter while in
 * flight: one reads the per-type supply, the other reads the minted count of one type for the
 * current season. UpdateSupply(type) starts both on the singleton Instance and then yields until
 * that counter is back to zero. Start refreshes all three types, and getTotalSupply subtracts the
 * cached minted count from the cached supply.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.JsonRpc.UnityClient;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Blockchain.Contracts.RPS.ContractDefinition;

namespace Roshambo.Blockchain
{
    public class CardFunctions : MonoBehaviour
    {
        /// <summary>
        /// Static initializers run once, when the class is first used, so the contract address and
        /// URL are captured then and later changes to their sources are not seen.
        /// </summary>
        private static string cardContract = ContractService.cardContractAddress;
        public static CardFunctions Instance;

        private static string _url = Static.ethNetworkURL;
        public static int EachSupply = 0;
        /// <summary>
        /// Cached minted counts per type; each stays 0 until MintedSupply overwrites it.
        /// </summary>
        public static Dictionary<RSBE.TYPE, int> minted = new Dictionary<RSBE.TYPE, int>
        {
            {RSBE.TYPE.ROCK, 0},
            {RSBE.TYPE.PAPER, 0},
            {RSBE.TYPE.SCISSORS, 0}
        };

        /// <summary>
        /// Every query coroutine shares this counter, so a waiting UpdateSupply resumes only once
        /// all queries in flight, including ones started by other calls, have finished.
        /// </summary>
        private static int routinesRunning = 0;

        void Awake()
        {
            // The first instance to wake is kept; the static helpers start coroutines on it, so
            // they must not run before some CardFunctions has woken.
            if (!Instance) Instance = this;
        }

        void Start()
        {
            UpdateSupply();
        }

        /// <summary>
        /// Gets CardFactory Total each on Ledger
        /// </summary>
        public static IEnumerator EachTokenSupply()
        {
            routinesRunning++;

            var queryRequest = new QueryUnityRequest<Supply_of_each_tokenFunction, Supply_of_each_tokenOutputDTOBase>(_url, cardContract);

            yield return queryRequest.Query(new Supply_of_each_tokenFunction(), cardContract, null);

            int eachSupply;
            try
            {
                // Casting the BigInteger result to int throws if it does not fit, and a missing
                // result throws too; either way the catch yields -1 and the cached EachSupply
                // keeps its previous value.
                eachSupply = (int)queryRequest.Result.ReturnValue1;
            }
            catch
            {
                Debug.LogError($"");
                eachSupply = -1;
            }

            if (eachSupply != -1)
            {
                EachSupply = eachSupply;
            }
            else
            {
                Debug.LogWarning("EachTokenSupply failed! :(");
            }

            routinesRunning--;
        }

        /// <summary>
        /// Gets a CardFactory Mint count for a CardType
        /// </summary>
        public static IEnumerator MintedSupply(RSBE.TYPE type)
        {
            routinesRunning++;

            var typeInt = RSBE.TypeToInt(type);
            var queryRequest = new QueryUnityRequest<Minted_supply_tokenFunction, Minted_supply_tokenOutputDTOBase>(_url, cardContract);

            // The query is keyed by the current season and the type's integer code.
            yield return queryRequest.Query(new Minted_supply_tokenFunction() { ReturnValue1 = Static.season, ReturnValue2 = typeInt }, cardContract, null);

            try
            {
                // On failure this entry keeps its previous count.
                minted[type] = (int)queryRequest.Result.ReturnValue1;
            }
            catch
            {
                Debug.LogError("Minted Supply returned null on chain for " + RSBE.TypeToName(type));
            }

            routinesRunning--;
        }

        public static IEnumerator UpdateSupply(RSBE.TYPE type)
        {
            Instance.StartCoroutine(
                EachTokenSupply()
            );

            Instance.StartCoroutine(
                MintedSupply(type)
            );

            while (routinesRunning > 0)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Each per-type update also repeats the shared supply query, so that query runs three
        /// times.
        /// </summary>
        public static void UpdateSupply()
        {
            Instance.StartCoroutine(
                UpdateSupply(RSBE.TYPE.ROCK)
            );

            Instance.StartCoroutine(
                UpdateSupply(RSBE.TYPE.PAPER)
            );

            Instance.StartCoroutine(
                UpdateSupply(RSBE.TYPE.SCISSORS)
            );
        }

        public static int getTotalSupply(RSBE.TYPE type)
        {
            // Example: supply 1000 with 250 minted gives 750; before any query completes both
            // values are 0 and the result is 0.
            return (EachSupply - minted[type]);
        }
    }
}
