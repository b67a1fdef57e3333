// Stand-in for the billing (in-app purchase) service that IAPManager calls; no store is reached. Every
// purchase is recorded and answered "not paid" unless a test sets PaysPurchases itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class BillingService
    {
        public static bool PaysPurchases { get; set; }
        public static readonly List<string> Requests = new List<string>();

        public static void Purchase(string productId, Action<string, bool> onResult)
        {
            Requests.Add(productId);
            Debug.Log("BillingService.Purchase: " + productId + (PaysPurchases ? " (paid)" : " (not paid)"));
            onResult(productId, PaysPurchases);
        }

        internal static void Reset()
        {
            PaysPurchases = false;
            Requests.Clear();
        }
    }
}
