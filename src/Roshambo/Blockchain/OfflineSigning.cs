/*
 * Builds and signs a token transfer entirely offline: nonce, gas limit and gas price are set by
 * hand, so no node is asked for them before signing. The signed raw transaction is only logged,
 * not broadcast, together with its Keccak-256 hash, which is the hash the network would give it
 * once sent.
 */
using System;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;
using Nethereum.Contracts.CQS;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;
using Nethereum.Web3.Accounts;
using Nethereum.Util;
using System.Net.Http.Headers;
using System.Numerics;
using Nethereum.JsonRpc.UnityClient;
using System.Threading.Tasks;

namespace Roshambo.Blockchain
{
    public class OfflineSigning
    {
        public static async Task Transaction(){
            var url = Static.ethNetworkURL;
            var account = new Nethereum.Web3.Accounts.Account(Static.privateKey);

                var web3 = new Nethereum.Web3.Web3(account, url);


                string contractAddress = "0x0A27A7370D14281152f7393Ed6bE963C2019F5fe";
                string recipientAddress = "0x153530734b4faa6827a81e62b8dd2401675b7411";


                var transactionHandler = web3.Eth.GetContractTransactionHandler<TransferFunction>();

                var transactionMessage = new TransferFunction{
                    To = recipientAddress,
                    TokenAmount = 1
                };

                // A hand-set nonce must equal the account's next nonce on the network, or the
                // signed transaction will not be accepted when broadcast.
                transactionMessage.Nonce = 581;
                transactionMessage.Gas = 210000;
                // 25 gwei converts to 25,000,000,000 wei.
                transactionMessage.GasPrice = Web3.Convert.ToWei(25, UnitConversion.EthUnit.Gwei);

                var signedTransaction = await transactionHandler.SignTransactionAsync(contractAddress, transactionMessage);

                UnityEngine.Debug.Log("Signed transaction Fully offline (no need for node, providing manually the nonce, gas and gas price) is: " + signedTransaction);

                // Hashing the signed raw transaction yields its transaction hash before it is ever
                // submitted.
                string transactionHash = Sha3Keccack.Current.CalculateHashFromHex(new string[] { signedTransaction });
                UnityEngine.Debug.Log("Predicted transaction hash: " + transactionHash);
            }
        

        /// <summary>
        /// ABI definition of transfer(address,uint256) returning bool; the Parameter order numbers
        /// fix the encoding order, To then TokenAmount.
        /// </summary>
        [FunctionAttribute("transfer", "bool")]
        public class TransferFunction : FunctionMessage
        {
            [Parameter("address", "_to", 1)]
            public string To { get; set; }

            [Parameter("uint256", "_value", 2)]
            public BigInteger TokenAmount { get; set; }
        }

    }
}
