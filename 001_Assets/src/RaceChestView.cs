/*
 * Free chest that becomes ready after a number of races read from settings, shows the progress and
 * resets the race count when it opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceChestView : FreeChestController
{
    [SerializeField] private Text textRacesCount;
 
    private int targetRaces;

    void OnEnable()
    {
        SetRaceChestValues();
    }

  	private void SetRaceChestValues()
	{
		string val = DataSheet.Settings.Get("chest_race_winamount");
		// A missing, unparsable or non-positive setting falls back to 10, giving a label such as
		// "4 / 10".
		if (string.IsNullOrEmpty(val) || !int.TryParse(val, out targetRaces) || targetRaces <= 0)
		{
            targetRaces = 10;
        }
        if (textRacesCount != null)
        {
            textRacesCount.text = string.Format("{0} / {1}", GetCurrentRaces().ToString(),targetRaces.ToString());
        }

    }

    protected override bool CheckChestReadyState ()
	{
        return DidReachTarget(); 
    }

    bool DidReachTarget()
    {
        if (targetRaces <= 0)
            return false;
        // Ready once racesCount reaches the target, as at 10 of 10. targetRaces is set only in
        // OnEnable, so before that the target is 0 and this returns false.
        return GetCurrentRaces() - targetRaces >= 0;
    }
    int GetCurrentRaces()
    {
        if (PlayerData == null)
            return 0;

        return (int)PlayerData.Chests.racesCount;
    }

	protected override void OnChestWillOpen ()
	{
        PlayerData.Chests.ResetRaceCount();
        SetRaceChestValues();
	}
}
