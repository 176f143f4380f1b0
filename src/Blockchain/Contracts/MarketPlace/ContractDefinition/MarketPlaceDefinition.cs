using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    /// <summary>
    /// buyCardFromAdmin(uint256 token_type) payable: mints a card of that type to the sender.
    /// </summary>
    [Function("buyCardFromAdmin")]
    public class BuyCardFromAdminFunction : FunctionMessage
    {
        [Parameter("uint256", "token_type", 1)]
        public BigInteger Token_type { get; set; }
    }

    /// <summary>
    /// enlist_token_for_auction(uint256 tokenId, uint256 token_reserve_price, uint256 auction_type).
    /// </summary>
    [Function("enlist_token_for_auction")]
    public class Enlist_token_for_auctionFunction : FunctionMessage
    {
        [Parameter("uint256", "tokenId", 1)]
        public BigInteger TokenId { get; set; }

        [Parameter("uint256", "token_reserve_price", 2)]
        public BigInteger Token_reserve_price { get; set; }

        [Parameter("uint256", "auction_type", 3)]
        public BigInteger Auction_type { get; set; }
    }
}
