namespace Roshambo.Blockchain
{
    /// <summary>
    /// State of a star transfer; NONE until it starts.
    /// </summary>
    public enum TRANSFER_RESULT { NONE, PENDING, SUCCESS, FAILURE }
}
