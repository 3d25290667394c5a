// Stand-in for the Google Analytics plugin (SA.Analytics.Google): hits are logged to the console,
// one line each.
using System;

namespace SA.Analytics.Google
{
    public static class Manager
    {
        public static Client Client { get; } = new Client();
        public static void StartTracking() => Client.Log("tracking started");
    }

    public class Client
    {
        internal void Log(string hit) => Console.WriteLine("[analytics] " + hit);
        public void SendScreenHit(string screen) => Log("screen " + screen);
        public void SendEventHit(string category, string action, string label, int value, bool nonInteraction = false) =>
            Log($"event {category}/{action}/{label} {value}");
        public void SendExceptionHit(string description) => Log("exception " + description);
        public void SendTransactionHit(string id, string affiliation, string currency, float revenue, float tax, float shipping) =>
            Log($"transaction {id} {affiliation} {revenue} {currency}");
    }
}
