using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.RPS.ContractDefinition
{
    /// <summary>
    /// supply_of_each_token() view returns (uint256): how many cards of each type a season has.
    /// </summary>
    [Function("supply_of_each_token", "uint256")]
    public class Supply_of_each_tokenFunction : FunctionMessage
    {
    }

    [FunctionOutput]
    public class Supply_of_each_tokenOutputDTOBase : IFunctionOutputDTO
    {
        [Parameter("uint256", "", 1)]
        public BigInteger ReturnValue1 { get; set; }
    }

    /// <summary>
    /// minted_supply_token(uint256 season, uint256 cardType) view returns (uint256).
    /// </summary>
    [Function("minted_supply_token", "uint256")]
    public class Minted_supply_tokenFunction : FunctionMessage
    {
        [Parameter("uint256", "", 1)]
        public BigInteger ReturnValue1 { get; set; }

        [Parameter("uint256", "", 2)]
        public BigInteger ReturnValue2 { get; set; }
    }

    [FunctionOutput]
    public class Minted_supply_tokenOutputDTOBase : IFunctionOutputDTO
    {
        [Parameter("uint256", "", 1)]
        public BigInteger ReturnValue1 { get; set; }
    }
}
