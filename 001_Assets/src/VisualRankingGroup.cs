/*
 * Serializable set of leaderboard rows. Each Rank writes rank, name and score into whichever Text
 * fields are assigned, tinting the user's row yellow. Outside endless mode the score is shown as a
 * time; in endless mode it is shown as a plain number.
 */
using System;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class VisualRankingGroup
{
	[Serializable]
	public class Rank
	{
		[SerializeField]
		private Text rankText;

		[SerializeField]
		private Text nameText;

		[SerializeField]
		private Text scoreText;

		private GameController GameController
		{
			get
			{
				return Singleton<GameController>.Instance;
			}
		}

		/// <summary>
		/// The caller supplies the rank as an already formatted string.
		/// </summary>
		public void SetRanking(string rank, string name, float score, bool isUser)
		{
			Color color = new Color(1f, 1f, 1f, 1f);
			if (isUser)
			{
				// The user's own row is tinted yellow (1, 0.925, 0); other rows stay white.
				color = new Color(1f, 0.925f, 0f, 1f);
			}
			if (rankText != null)
			{
				rankText.text = rank;
				rankText.color = color;
			}
			if (nameText != null)
			{
				nameText.text = name;
				nameText.color = color;
			}
			if (scoreText != null)
			{
				if (!GameController.IsEndlessMode())
				{
					// Outside endless mode the score is treated as seconds and formatted as a
					// time.
					scoreText.text = TimeToStringUtil.SecondsToStringMMSSZZ(score);
				}
				else
				{
					scoreText.text = score.ToString();
				}
				scoreText.color = color;
			}
		}

		public void SetRanking(ScoreRankResponse ranking)
		{
			Color color = new Color(1f, 1f, 1f, 1f);
			if (ranking.IsUser)
			{
				color = new Color(1f, 0.925f, 0f, 1f);
			}
			if (rankText != null)
			{
				// A score of exactly 0 shows "-" instead of a rank. Otherwise the zero-based Rank
				// is shown plus one, so Rank 0 appears as "1".
				if (ranking.Score == 0f)
				{
					rankText.text = "-";
				}
				else
				{
					rankText.text = (ranking.Rank + 1).ToString();
				}
				rankText.color = color;
			}
			if (nameText != null)
			{
				nameText.text = ranking.Name;
				nameText.color = color;
			}
			if (scoreText != null)
			{
				if (!GameController.IsEndlessMode())
				{
					scoreText.text = TimeToStringUtil.SecondsToStringMMSSZZ(ranking.Score);
				}
				else
				{
					scoreText.text = ranking.Score.ToString();
				}
				scoreText.color = color;
			}
		}
	}

	/// <summary>
	/// The row widgets that make up this group.
	/// </summary>
	public Rank[] ranksInGroup;
}
