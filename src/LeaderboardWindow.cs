/*
 * Shows today's top ten global Google Play scores each time the window is enabled. OnEnable clears
 * old rows and calls LoadLeaderboard, which either reports that leaderboard data is not loaded or
 * requests the scores. The reply arrives through GooglePlayManager.ActionScoresListLoaded, and
 * PopulateScores builds one LeaderboardScore row per positive score, ordered by rank.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardWindow : MonoBehaviour
{
    [SerializeField] private Text loadingLabel;
    [SerializeField] private GameObject leaderboardScorePrefab;
    [SerializeField] private GameObject leaderboardScoreHolder;

    private void OnEnable()
    {
        // Subscribes before the load request so the result cannot be missed; PopulateScores
        // unsubscribes after one result, and OnDisable when none came.
        GooglePlayManager.ActionScoresListLoaded += PopulateScores;
        for (int i = 0; i < leaderboardScoreHolder.transform.childCount; i++)
        {
            Transform child = leaderboardScoreHolder.transform.GetChild(i);
            Destroy(child.gameObject);
        }
        LoadLeaderboard();
    }

    private void OnDisable()
    {
        GooglePlayManager.ActionScoresListLoaded -= PopulateScores;
    }

    private void LoadLeaderboard()
    {
        loadingLabel.gameObject.SetActive(true);
        loadingLabel.text = "Loading...";
        // If the data is not loaded, no request is sent, so the handler stays subscribed until
        // OnDisable.
        if (!GooglePlayManager.IsLeaderboardsDataLoaded)
        {
            loadingLabel.text = "Leaderboard data was not loaded :(";
            return;
        }
        GooglePlayManager.Instance.LoadTopScores(PlayServicesManager.LeaderboardId, GPBoardTimeSpan.TODAY,
            GPCollectionType.GLOBAL, 10);
    }

    private void PopulateScores(GP_LeaderboardResult result)
    {
        GooglePlayManager.ActionScoresListLoaded -= PopulateScores;
        // This text is set before the count check, so an empty list leaves this message showing;
        // the label is hidden only when at least one score came back.
        loadingLabel.text = "There are no scores yet :(";
        var scores = result.Leaderboard.GetScoresList(GPBoardTimeSpan.TODAY, GPCollectionType.GLOBAL);
        if (scores.Count < 1)
            return;
        loadingLabel.gameObject.SetActive(false);
        // Drops zero and negative scores and sorts by rank, so ranks 3, 1, 2 become 1, 2, 3.
        scores =
            scores
                .Where(w => w.LongScore > 0)
                .OrderBy(o => o.Rank).ToList();
        
        foreach (var leaderboardScore in scores)
        {
            GameObject holder = Instantiate(leaderboardScorePrefab, leaderboardScoreHolder.transform);
            LeaderboardScore scoreCtrl = holder.GetComponent<LeaderboardScore>();
            if (scoreCtrl != null)
            {
                scoreCtrl.SetData(leaderboardScore.Rank, leaderboardScore.LongScore, leaderboardScore.Player.name);
            }
        }
    }
}
