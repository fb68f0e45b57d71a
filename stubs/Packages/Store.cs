// Stand-in for the app store. No store can be had here: every purchase answers unpaid, unless a
// test's own call has set pays.
using System;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        // Only a test sets this.
        public static bool pays;

        // Answers through the callback whether the product was paid for.
        public static void Purchase(string productid, Action<bool> done)
        {
            Engine.Say("store purchase " + productid + (pays ? ": paid" : ": not paid"));
            done(pays);
        }
    }
}
