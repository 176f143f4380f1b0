// Stands in for Nethereum's Unity package (Nethereum.JsonRpc.UnityClient, not served): the query and the signed
// transaction as coroutines, handed on to Nethereum.Web3. The request runs on a worker; the coroutine yields null
// each frame until it is done.
using System.Collections;
using System.Threading.Tasks;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3.Accounts;
using UnityEngine;

namespace Nethereum.JsonRpc.UnityClient
{
    public class QueryUnityRequest<TFunction, TOutput>
        where TFunction : FunctionMessage, new()
        where TOutput : IFunctionOutputDTO, new()
    {
        readonly string url, defaultAccount;

        public TOutput Result { get; private set; }

        public QueryUnityRequest(string url, string defaultAccount)
        {
            this.url = url;
            this.defaultAccount = defaultAccount;
        }

        public IEnumerator Query(TFunction function, string contractAddress, BlockParameter blockParameter)
        {
            function.FromAddress = function.FromAddress ?? defaultAccount;
            var task = Task.Run(() => new Web3.Web3(url).Eth.GetContractQueryHandler<TFunction>()
                .QueryDeserializingToObjectAsync<TOutput>(function, contractAddress, blockParameter));
            while (!task.IsCompleted)
                yield return null;
            if (task.IsFaulted)
                Debug.LogError("Query failed: " + task.Exception.GetBaseException().Message);
            else
                Result = task.Result;
        }
    }

    public class TransactionSignedUnityRequest
    {
        readonly string url, privateKey;

        /// <summary>The transaction hash; null on failure.</summary>
        public string Result { get; private set; }

        public TransactionSignedUnityRequest(string url, string privateKey)
        {
            this.url = url;
            this.privateKey = privateKey;
        }

        public IEnumerator SignAndSendTransaction<TFunction>(TFunction function, string contractAddress)
            where TFunction : FunctionMessage, new()
        {
            var task = Task.Run(() =>
            {
                var web3 = new Web3.Web3(new Account(privateKey), url);
                web3.TransactionManager.UseLegacyAsDefault = true;
                return web3.Eth.GetContractTransactionHandler<TFunction>().SendRequestAsync(contractAddress, function);
            });
            while (!task.IsCompleted)
                yield return null;
            // On failure this stub only logs the error and leaves Result null, whereas Nethereum's
            // Unity requests also keep the error in an Exception property.
            if (task.IsFaulted)
                Debug.LogError("Transaction failed: " + task.Exception.GetBaseException().Message);
            else
                Result = task.Result;
        }
    }
}
