using System.Collections;
using Nethereum.JsonRpc.UnityClient;
using UnityEngine;

namespace Roshambo.Blockchain
{
    /// <summary>
    /// Sends stars (the star token's transfer) from the player's wallet to the game's address.
    /// </summary>
    public class TransferStars
    {
        public static TransferStars Instance = new TransferStars();

        /// <summary>
        /// Coroutine: result is PENDING while the transaction is sent, then SUCCESS when a hash came
        /// back, else FAILURE.
        /// </summary>
        public IEnumerator StarTransaction(TransferResult result, int amount)
        {
            result.value = TRANSFER_RESULT.PENDING;
            var transfer = new OfflineSigning.TransferFunction
            {
                To = ContractService.adminAddress,
                TokenAmount = amount
            };
            var request = new TransactionSignedUnityRequest(Static.ethNetworkURL, Static.privateKey);
            yield return request.SignAndSendTransaction(transfer, ContractService.starContractAddress);

            result.value = request.Result != null ? TRANSFER_RESULT.SUCCESS : TRANSFER_RESULT.FAILURE;
            Debug.Log(string.Format("Star transfer of {0}: {1} {2}", amount, result.value, request.Result));
        }
    }
}
