namespace Roshambo.Blockchain
{
    /// <summary>
    /// Addresses of the game's contracts and of its admin account on the chain.
    /// </summary>
    public static class ContractService
    {
        public static readonly string cardContractAddress = "0x5FbDB2315678afecb367f032d93F642f64180aa3";
        public static readonly string marketContractAddress = "0xe7f1725E7734CE288F8367e1Bb143E90bb3F0512";
        public static readonly string starContractAddress = "0x9fE46736679d2D9a65F0992F2272dE9f3c7fa6e0";
        public static readonly string adminAddress = "0xf39Fd6e51aad88F6F4ce6aB8827279cffFb92266";
    }
}
