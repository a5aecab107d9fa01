/*
 * Requests leaderboard scores when enabled and, once they arrive, creates one row per score under
 * the content transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriendsBox : MonoBehaviour {

	public RectTransform friendPref;
	public RectTransform friendsContect;

	/// <summary>
	/// Set in the load callback whatever success reports, so later enables don't request scores and
	/// add duplicate rows.
	/// </summary>
	bool isLoaded;


	void OnEnable ()
	{
		if (!isLoaded) {
			SocialManager.GetInstance ().LoadScores (FriendScoreLoaded);
		}
	}
	void FriendScoreLoaded (bool success)
	{
		isLoaded = true;
		List<SocialManager.FarmSocialScore> scores = SocialManager.GetInstance ().scoreList;
		foreach (SocialManager.FarmSocialScore score in scores) {
			RectTransform friend = Instantiate (friendPref);
			friend.SetParent (friendsContect);
			UIFriendScore uiScore = friend.GetComponent<UIFriendScore> ();
			uiScore.Refresh (score);
		}
	}
}
