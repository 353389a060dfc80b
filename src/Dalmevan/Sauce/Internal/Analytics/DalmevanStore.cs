/*
 * Serializable data holders for a store receipt and a Google Play payload with its signature.
 */
using System;

namespace Dalmevan.Sauce.Internal.Analytics
{
    [Serializable] internal class StoreReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    [Serializable] internal class GooglePayload
    {
        public string json;
        public string signature;
    }
}
