// Stand-in for Unity IAP IPurchaseReceipt: the fields of a validated receipt the game logs.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }

        DateTime purchaseDate { get; }

        string transactionID { get; }
    }
}
