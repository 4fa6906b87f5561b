/*
 * Renders one row of the level creator's own-levels list in one of three modes, chosen from the
 * row's code. A row is either an empty slot for creating a new level, an unpublished local level,
 * or a published level whose code starts with the UCL_ prefix. The click handlers write the chosen
 * track into PlayerData. They then ask the owning LCCreateTableViewHandler to move on to world or
 * ride selection, or to delete the level's file. LevelCreatorCellData is the row model used by the
 * create, new and top rated lists.
 */
using EnhancedUI.EnhancedScroller;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LCCreateTableViewCell : EnhancedScrollerCellView
{
    [Header("New Cell")]
    [SerializeField] GameObject newCellContainer;

    [Header("Edit/Play Cell")]
    [SerializeField] GameObject existingCellContainer;
    [SerializeField] Text textLevelName;
    [SerializeField] GameObject iconShared;
    [SerializeField] GameObject iconNotShared;
    [SerializeField] Text textPlay;

    private LCCreateTableViewHandler owner;
    private LevelCreatorCellData cachedData;
    private bool isSharedLevel = false;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }
    public void SetData(LCCreateTableViewHandler owner, LevelCreatorCellData data)
    {
        this.owner = owner;
        this.cachedData = data;

        // A null or empty code means a padding slot with no file; the handler gives unpublished
        // files the code unpublished, so they count as existing.
        var isExistingCell = !String.IsNullOrEmpty(data.code);
        isSharedLevel = StringExt.StringUtil.StartsWithFast(data.code, "UCL_");

        newCellContainer.gameObject.SetActive(!isExistingCell);
        existingCellContainer.gameObject.SetActive(isExistingCell);

        // Unpublished levels show a localized name followed by the row index, so index 2 gives
        // that name then 2.
        if (!isSharedLevel && isExistingCell)
        {
            var localizedNonPublishedName = Singleton<TSLocalization>.Instance.GetTranslation("menu_levelcreator_nonpublishedname_txt", false);
            textLevelName.text = string.Format("{0} {1}", localizedNonPublishedName, data.index);
            iconNotShared.SetActive(true);
            iconShared.SetActive(false);

            textPlay.text = Singleton<TSLocalization>.Instance.GetTranslation("menu_levelcreator_cell_editplay_button", false);
        }
        else if (isSharedLevel)
        {
            // Drops the four-character UCL_ prefix, so UCL_ABC12 is shown as ABC12.
            textLevelName.text = data.code.Substring(4);
            iconNotShared.SetActive(false);
            iconShared.SetActive(true);

            textPlay.text = Singleton<TSLocalization>.Instance.GetTranslation("menu_levelcreator_play_btn", false);
        }
        else
        {
            textLevelName.text = "NEW";
            iconNotShared.SetActive(false);
            iconShared.SetActive(false);

            textPlay.text = Singleton<TSLocalization>.Instance.GetTranslation("menu_levelcreator_tabbar_create_btn", false);
        }
    }

    #region UI Hooks
    public void OnCreateButtonClicked()
    {
        // fileName is null for a new slot, which leads to world select; a local file goes to ride
        // select for editing, and a published one to ride select as a user-created level.
        PlayerData.selectedLocalTrackName = cachedData.fileName;
        PlayerData.userCreatedSource =  NavigateToType.LevelCreator_Create;
        PlayerData.selectedWorldIndex = Track.GetWorldIndexForLocalTrack(PlayerData.selectedLocalTrackName);

        if(!isSharedLevel)
        {
            if(string.IsNullOrEmpty(PlayerData.selectedLocalTrackName))
            {
                owner.ContinueToWorldSelect();
            }
            else
            {
                owner.ContinueToRideSelect(LevelSelectionType.LevelEditorEdit);
            }
        }
        else
        {
            owner.ContinueToRideSelect(LevelSelectionType.UserCreatedNoAd);
        }
    }

    public void OnDeleteButtonClicked()
    {
        // The handler deletes the file and then rebuilds the whole list one frame later.
        owner.DeleteCell(cachedData.fileName);
    }
    #endregion
}

/// <summary>
/// code holds the UCL id, the word unpublished, or null for a new slot; the cells decide what to
/// show from code, not from isShared.
/// </summary>
public class LevelCreatorCellData
{
    public int index;
    public string code;
    public string fileName;
    public bool isShared;
    public int rating;
    public long timestampUTC;
    public string creatorId;

    public LevelCreatorCellData(int index, string code, string fileName, bool isShared, int rating, long timestampUTC, string creatorId)
    {
        this.index = index;
        this.code = code;
        this.fileName = fileName;
        this.isShared = isShared;
        this.rating = rating;
        this.timestampUTC = timestampUTC;
        this.creatorId = creatorId;
    }
}
