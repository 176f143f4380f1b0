/*
 * Holds a TRANSFER_RESULT, starting at NONE until one is assigned.
 */
using UnityEngine;

namespace Roshambo.Blockchain
{
    public class TransferResult
    {
        public TRANSFER_RESULT value { get; set;}

        public TransferResult() { value = TRANSFER_RESULT.NONE; }
    }
}
