/*
 * Adds a rank label to the multiple-rewards view, filled by formatting the localized
 * "your_rank_plus_number" string with the rank.
 */
using SpilGames.Unity.Helpers;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeRewardViewController : MultipleRewardsViewController
{
    #region TSLocalization: Shortcut

    private TSLocalization TSLocalization
    {
        get
        {
            return Singleton<TSLocalization>.Instance;
        }
    }

    #endregion

    [SerializeField] private Text yourRankText;

    public void SetRankText(int rank)
    {
        // Without an assigned label the rank is ignored.
        if (yourRankText == null)
            return;

        yourRankText.text = string.Format(TSLocalization.GetTranslation("your_rank_plus_number"), rank);
    }


}
