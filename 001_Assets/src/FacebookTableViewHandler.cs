/*
 * Lists the player's Facebook friends in a scroller, minus any ids the caller asks to exclude. The
 * chosen friend's name, id and avatar go to whoever subscribes to OnCellClickedStart.
 * ShowUniqueFriendList stores the exclusion list and requests friends. InviteCallback filters the
 * returned data and reloads the scroller, whose cells share the FriendImages texture cache.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public class FacebookPlayerData
{
    public string Name;
    public string FacebookId;
    public Texture2D Picture;

    public FacebookPlayerData(string Name, string FacebookId, Texture2D Picture)
    {
        this.FacebookId = FacebookId;
        this.Name = Name;
        this.Picture = Picture;
    }
}

public class FacebookTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Invoked by each cell with its FacebookPlayerData, which is null while that cell's avatar is
    /// still loading.
    /// </summary>
    public Action<FacebookPlayerData> OnCellClickedStart;
    
    [SerializeField] float cellViewSize = 100;
    [SerializeField] EnhancedScroller enhancedScroller;
    [SerializeField] FacebookTableViewCell cellPrefab;

    /// <summary>
    /// Avatar cache keyed by Facebook id, filled by cells and kept across enables.
    /// </summary>
    public Dictionary<string, Texture2D> FriendImages = new Dictionary<string, Texture2D>();
    
    private List<object> facebookPlayerData = new List<object>();
    private List<string> idsToExclude = new List<string>();
    
    void OnEnable()
    {
        // ShowUniqueFriendList keeps the caller's list object rather than a copy, so this Clear
        // empties that same list.
        idsToExclude.Clear();
    }
    public void ShowUniqueFriendList(List<string> idsToExclude)
    {
        this.idsToExclude = idsToExclude;

        FBAPIUtil.GetFriends(InviteCallback);
    }

    private void InviteCallback(bool succes, Facebook.Unity.IGraphResult result)
    {
        // On failure the previous rows and delegate stay as they were and the scroller is not
        // reloaded.
        if (!succes)
        {
            return;
        }

        facebookPlayerData.Clear();

        enhancedScroller.Delegate = this;

        object friends;
        if (result.ResultDictionary.TryGetValue("data", out friends))
        {
            var friendsList = (List<object>)friends;

			// remove already existing players
			if (idsToExclude.Count > 0)
            {
                for (int i = 0; i < friendsList.Count; i++)
                {
                    var friend = friendsList[i] as Dictionary<string, object>;
                    if (friend == null)
                    {
                        continue;
                    }

                    object friendId;
                    if (friend.TryGetValue("id", out friendId))
                    {
                        var castFriendId = friendId as string;
                        if (idsToExclude.Contains(castFriendId))
                        {
                            // Removing shifts later entries down, so i is stepped back to check
                            // the entry that moved into slot i; excluding a from [a, b] removes a,
                            // and the next pass checks b at index 0.
                            friendsList.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            // Holds the filtered list from the result itself; if there is no data key, the list
            // stays empty and the reload shows no rows.
            facebookPlayerData = friendsList;
        }
        
        enhancedScroller.ReloadData();
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return facebookPlayerData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(cellPrefab) as FacebookTableViewCell;
        var facebookPlayer = facebookPlayerData[dataIndex] as Dictionary<string, object>;
        cellView.SetData(this, facebookPlayer);
        return cellView;
    }
}
