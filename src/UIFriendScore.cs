/*
 * Writes one leaderboard entry's rank, user name and score value into their own Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFriendScore : MonoBehaviour {

	public Text rankText;
	public Text userName;
	public Text userScore;

	void Start () {
	
	}
	
	public void Refresh (SocialManager.FarmSocialScore score)
	{
		rankText.text = score.rank.ToString ();
		userName.text = score.user.name;
		userScore.text = score.value.ToString ();
	}
}
