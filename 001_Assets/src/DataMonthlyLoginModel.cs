using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataMonthlyLoginModel
{
    public List<DataMonthlyLogin> even = new List<DataMonthlyLogin>();
    public List<DataMonthlyLogin> odd = new List<DataMonthlyLogin>();

	#region ------ CONSTRUCTORS

    public DataMonthlyLoginModel() { }

    public DataMonthlyLoginModel( List<DataMonthlyLogin> even, List<DataMonthlyLogin> odd )
    {
        this.even = even;
        this.odd = odd;
    }

	#endregion

    /// <summary>
    /// The rows of the current month: the even list in even months, the odd list in odd months.
    /// </summary>
    private List<DataMonthlyLogin> CurrentMonth
    {
        get { return DateTime.Now.Month % 2 == 0 ? this.even : this.odd; }
    }

    /// <summary>
    /// The reward row for the day of the current month (1-based), or null.
    /// </summary>
    public DataMonthlyLogin GetMonthlyLoginDataForDay( int day )
    {
        List<DataMonthlyLogin> rows = this.CurrentMonth;
        if ( rows == null )
        {
            return null;
        }

        for ( int i = 0 ; i < rows.Count ; i++ )
        {
            if ( rows[i].day == day )
            {
                return rows[i];
            }
        }
        return null;
    }

    public int GetDaysInMonth()
    {
        DateTime now = DateTime.Now;
        return DateTime.DaysInMonth( now.Year, now.Month );
    }
}
