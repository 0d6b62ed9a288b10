// Stand-in for Unity IAP IAPSecurityException: what the receipt validator throws for a receipt it will not accept.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message)
            : base(message)
        {
        }
    }
}
