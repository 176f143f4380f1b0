using System;
using System.Collections;
using System.Threading.Tasks;
using Nethereum.Hex.HexTypes;
using Nethereum.Signer;
using Nethereum.Web3;
using UnityEngine;

namespace Roshambo.Blockchain
{
    /// <summary>
    /// The player's wallet: creating a key pair and reading its balance from the chain.
    /// </summary>
    public static class WalletManager
    {
        /// <summary>
        /// Makes a new key pair into Static.walletAddress/privateKey. Runs on a worker thread, so it
        /// touches no engine objects; the password is not needed for a plain key.
        /// </summary>
        public static void CreateAccount(string password)
        {
            EthECKey key = EthECKey.GenerateKey();
            Static.privateKey = key.GetPrivateKey();
            Static.walletAddress = key.GetPublicAddress();
        }

        /// <summary>
        /// Coroutine: asks the node for the balance of address and calls back with it in ether.
        /// </summary>
        public static IEnumerator getAccountBalance(string address, Action<decimal> callback)
        {
            var web3 = new Web3(Static.ethNetworkURL);
            Task<HexBigInteger> request = Task.Run(() => web3.Eth.GetBalance.SendRequestAsync(address));
            while (!request.IsCompleted)
            {
                yield return null;
            }
            if (request.IsFaulted || request.IsCanceled)
            {
                Debug.LogError("Balance request failed: " + (request.Exception != null ? request.Exception.GetBaseException().Message : "canceled"));
                yield break;
            }
            callback(Web3.Convert.FromWei(request.Result.Value));
        }
    }
}
