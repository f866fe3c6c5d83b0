// Stand-in for Unity Ads (UnityEngine.Advertisements): there is no ad service here; it only logs.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static string game;

        public static void Initialize(string gameId, bool testMode)
        {
            game = gameId;
            Debug.Log("Unity Ads initialized: " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static void Show() => Debug.Log(game == null ? "Unity Ads not initialized" : "Unity Ads shown: " + game);
    }
}
