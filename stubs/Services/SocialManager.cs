// Stand-in for the leaderboard service (the game's SocialManager over Game Center / Google Play), written from the game's callers.
using System.Collections.Generic;

// A local leaderboard: the best reported score of each player, ranked from the highest.
public class SocialManager
{
    public class UserProfile { public string name; }

    public class FarmSocialScore
    {
        public int rank;
        public UserProfile user;
        public long value;
    }

    static readonly SocialManager instance = new SocialManager();
    readonly Dictionary<string, long> best = new Dictionary<string, long>();
    public string userName = "Player";
    public List<FarmSocialScore> scoreList = new List<FarmSocialScore>();
    public int leaderboardShows;

    public static SocialManager GetInstance() { return instance; }

    public void ReportScore(int score)
    {
        long old;
        if (best.TryGetValue(userName, out old) && old >= score) return;
        best[userName] = score;
        List<FarmSocialScore> list = new List<FarmSocialScore>();
        foreach (KeyValuePair<string, long> p in best)
            list.Add(new FarmSocialScore { user = new UserProfile { name = p.Key }, value = p.Value });
        list.Sort((a, b) => b.value.CompareTo(a.value));
        for (int i = 0; i < list.Count; i++) list[i].rank = i + 1;
        scoreList = list;
    }

    // The friends' scores are asked for; the answer comes from the scores held here.
    public void LoadScores(System.Action<bool> callback) { callback(true); }

    // The platform's leaderboard screen; headless it is only counted.
    public void ShowLeaderBoards() { leaderboardShows++; }
}
