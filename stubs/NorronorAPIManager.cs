// Stand-in for the game portal's API (scores, highscore board, portal detection). This machine is
// not on the portal: IsOnNorronor answers false, nothing is sent anywhere, scores are only kept here.
using System.Collections.Generic;
using UnityEngine;

public class NorronorAPIManager : MonoBehaviour
{
	public class HighscoreData
	{
		public int score;
		public string userName;

		public HighscoreData(int _score, string _userName)
		{
			score = _score;
			userName = _userName;
		}
	}

	public List<int> savedScores = new List<int>();

	public static bool IsOnNorronor()
	{
		return false;
	}

	void ShowHighscores(HighscoreData data)
	{
		Debug.Log("Highscores: not on the portal, " + savedScores.Count + " scores kept here");
	}

	// Like the portal once a score is handled, it hands the result page back to the game.
	void SaveHighscore(int score)
	{
		savedScores.Add(score);
		GameObject.FindGameObjectWithTag("Interface").SendMessage("ShowContinueButtons");
	}
}
