/*
 * Sends marketplace transactions to the market contract from Unity coroutines: buying a card from
 * the admin for the fixed cardPrice, and listing a token for auction. Each coroutine fills a
 * Nethereum function message, signs it with the configured private key against the configured
 * network URL, yields until the request completes, then reads the request's Result as the
 * transaction hash. The component also keeps a static Instance, set in Awake.
 */
namespace Roshambo.Blockchain
{
    using System;
    using System.Collections;
    using System.Net.Http.Headers;
    using System.Numerics;

    using UnityEngine;
    using UnityEngine.UI;

    using Nethereum.ABI.FunctionEncoding.Attributes;
    using Nethereum.Contracts;
    using Nethereum.Hex.HexConvertors.Extensions;
    using Nethereum.JsonRpc.UnityClient;
    using Nethereum.Web3;
    using Nethereum.Web3.Accounts;
    using Nethereum.Contracts.ContractHandlers;
    using Nethereum.Util;

    using global::Blockchain.Contracts.MarketPlace.ContractDefinition;

    using TMPro;

    using Newtonsoft.Json;

    using Common.Logging;
    public class MarketFunctions : MonoBehaviour
    {
        public static MarketFunctions Instance;
        /// <summary>
        /// Value attached to each card purchase through AmountToSend, which Nethereum reads as wei;
        /// changing it changes every later BuyCardFromAdmin call.
        /// </summary>
        public static BigInteger cardPrice = 500;

        private static string contract = ContractService.marketContractAddress;
        private static string _url = Static.ethNetworkURL;
        /// <summary>
        /// Incremented when BuyCardFromAdmin starts and decremented after it logs a hash.
        /// </summary>
        private static int routinesRunning = 0;
        /// <summary>
        /// Must be run as a coroutine; the callback gets false when the request yields no result
        /// and true once the hash has been logged.
        /// </summary>
        public static IEnumerator BuyCardFromAdmin(int token_type, Action<bool> callback)
        {
            routinesRunning++;

            var Buy = new BuyCardFromAdminFunction();
            Buy.AmountToSend = cardPrice;
            Buy.Token_type = token_type;

            var transactionTransferRequest = new TransactionSignedUnityRequest(Static.ethNetworkURL,
            Static.privateKey);

            // Execution resumes only after the signed request has finished, so Result is read
            // below only after the send has completed.
            yield return transactionTransferRequest.SignAndSendTransaction(Buy, ContractService.marketContractAddress);

            var transactionTransferResult = transactionTransferRequest.Result;



            // A null Result counts as a failed purchase, and the coroutine stops before logging.
            if (transactionTransferResult == null)
            {
                
                callback(false);
                yield break;
            }

            Debug.Log("Transfer txn hash:" + transactionTransferResult); //The returned transaction hash

            routinesRunning--;

            callback(true);
        }

        /// <summary>
        /// Signs and sends an auction listing to the market contract, converting the auction type to
        /// its integer form through RSBE.
        /// </summary>
        public static IEnumerator PutTokenForAuction(int id, int reservePrice, RSBE.AUCTION auctionType)
        {
           var ENLIST = new Enlist_token_for_auctionFunction();
            ENLIST.TokenId = id;
            ENLIST.Token_reserve_price = reservePrice;
            // The contract field is an integer, so the enum cannot be assigned directly.
            ENLIST.Auction_type = RSBE.AuctionTypeToInt(auctionType);

            var enlistRequest = new TransactionSignedUnityRequest(Static.ethNetworkURL, Static.privateKey);
            yield return enlistRequest.SignAndSendTransaction(ENLIST, ContractService.marketContractAddress);

            // No callback is taken, so this log line is the only report of the outcome; a null
            // Result logs the label alone.
            Debug.Log("Auction listing txn hash:" + enlistRequest.Result);
        }

        void Awake()
        {
            // Unity's bool conversion treats a destroyed object as false, so the first live
            // instance keeps the slot and later ones leave it unchanged.
            if (!Instance)
                Instance = this;
           
        }

        void Start()
        {
            
        }
    }
}
