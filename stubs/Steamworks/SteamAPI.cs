// Stand-in for the Steamworks platform service. No platform client runs here: the service is kept in memory (its remote
// storage in a folder, see SteamRemoteStorage).
// Asynchronous calls complete at once and their results wait for SteamAPI.RunCallbacks to hand them to the
// CallResult bound to their handle. The game is not bought unless a test says so (see SteamApps).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("host")]

namespace Steamworks
{
    public static class SteamAPI
    {
        static ulong lastCall;
        static readonly Dictionary<ulong, object> finished = new Dictionary<ulong, object>();
        internal static readonly List<CallResult> waiting = new List<CallResult>();

        public static bool Init() => true;

        /// Hands every finished call to the CallResult waiting on its handle.
        public static void RunCallbacks()
        {
            foreach (CallResult callResult in waiting.ToArray())
                if (finished.Remove(callResult.Handle.m_SteamAPICall, out object result))
                {
                    waiting.Remove(callResult);
                    callResult.Deliver(result);
                }
        }

        internal static SteamAPICall_t Finish(object result)
        {
            var handle = new SteamAPICall_t(++lastCall);
            finished[handle.m_SteamAPICall] = result;
            return handle;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(1);   // this stand-in's own app id
    }

    public static class SteamApps
    {
        /// Whether the user owns the game: no, unless a test (the "Tests" assembly only) sets it.
        internal static bool boughtForTests;

        public static bool BIsSubscribed() => boughtForTests;
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> unlocked = new HashSet<string>();

        public static bool SetAchievement(string pchName)
        {
            unlocked.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = unlocked.Contains(pchName);
            return true;
        }

        public static bool StoreStats() => true;
    }
}
