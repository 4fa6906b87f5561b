/*
 * Feeds the character-selection scroller. It builds a list of the available characters followed by
 * one entry per active character or character-ride pack, then answers the scroller's count, size
 * and cell requests from that list. The list is rebuilt each time the object is enabled, and a
 * coroutine reloads the scroller one frame later. One frame after that it reports the current
 * selection and either opens the first pack or scrolls to the selected character. Cell clicks
 * scroll to the clicked entry and pass it to the selection view controller.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using EnhancedUI.EnhancedScroller;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public sealed class CharacterTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField] private SelectionViewController characterSelectionViewController;
    [SerializeField] private CharacterTableViewCell cellPrefab;
    [SerializeField] private CharacterTableViewCell packCellPrefab;
    [SerializeField] private EnhancedScroller enhancedScroller;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private string playerSelectedCharacterCell;

    [SerializeField] private float cellViewSize = 100;
    [SerializeField] private float cellPackViewSize = 100;
    /// <summary>
    /// Characters come first and packs after, and scroller data indices map straight into this
    /// list.
    /// </summary>
    List<DataCharacter> characters = new List<DataCharacter>();

    private void OnEnable()
    {
        ReloadTable();
    }

    public void ReloadTable()
    {
        //Start load the Character list and SCROLL to the position corresponding to the last Character selected with no animation
        characters = new List<DataCharacter>(GameController.DataSheet.Characters.AvailableCharacters);

        // The list holds the same DataCharacter objects as the data sheet, so this resets
        // cellPackIndex on those shared objects and marks them as plain characters.
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].cellPackIndex = -1;
        }

        //load the character packs from the data.
        DataIAPPackModel packModel = DataSheet.IAPPacks;
        List<int> characterAndRidePackIds = packModel.GetActivePacksIdsForTypes(new List<DataIAPPackModel.PackType>()
        {
            DataIAPPackModel.PackType.Character,
            DataIAPPackModel.PackType.CharacterRide
        });

        for (int i = 0; i < characterAndRidePackIds.Count; i++)
        {
            // Pack entries are built from the pack id, and the rest of this class tells them apart
            // by a cellPackIndex other than -1.
            characters.Add(new DataCharacter(characterAndRidePackIds[i]));
        }

        playerSelectedCharacterCell = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;

        StartCoroutine(ReloadDelayed());
    }

    private IEnumerator ReloadDelayed()
    {
        // The delegate is assigned and the data reloaded one frame after ReloadTable, and the
        // selection work below runs one frame after that.
        yield return null;

        enhancedScroller.Delegate = this;
        enhancedScroller.ReloadData();

        yield return null;

        string id = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        DataCharacter character = DataSheet.Characters.GetCharacterById(id);
        characterSelectionViewController.DidSelect(character);

        bool legacyFirstShow = TutorialManager.TutorialState == -1 && !PlayerData.didShowStarterPackFirstTime;

        bool shouldShowAutomatically = PlayerData.Packs.ShouldShowPackAutomatically();

        // The auto-open runs only for a player with no purchase. It needs either tutorial state -1
        // with the starter pack never shown, or the pack countdown asking for it. The first pack
        // entry in list order is then scrolled to and clicked, and the countdown is reset. With no
        // pack entries, the list scrolls to the selected character.
        if (!PlayerData.purchasedAnyIAP && (legacyFirstShow || shouldShowAutomatically))
        {
            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i].cellPackIndex != -1)
                {
                    JumpToCell((string)characters[i].identifier, true);
                    OnCellClicked(characters[i]);

                    PlayerData.didShowStarterPackFirstTime = true;
                    PlayerData.Packs.ResetPackCountdown();

                    yield break;
                }
            }
        }

        JumpToCell(playerSelectedCharacterCell, true);
    }

    public void UpdateSelectedIcon()
    {
        playerSelectedCharacterCell = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        enhancedScroller.RefreshActiveCellViews();
    }

    /// <summary>
    /// Linear search. An identifier that matches no entry falls back to index 0, the first entry.
    /// </summary>
    private int GetCellIndexByIdentifier(string identifier)
    {
        int i = 0;

        for (; i < characters.Count; i++)
        {
            if (characters[i].identifier == (ObscuredString)identifier)
                break;
        }

        if (i == characters.Count)
            i = 0;

        return i;
    }

    private void JumpToCell(string identifier, bool instant)
    {
        int index = GetCellIndexByIdentifier(identifier);
        float scrollerTweenTime = instant ? 0f : 0.5f;

        // The cell's center is aligned to the scroller's center. Instant jumps use a tween time of
        // 0 and the others 0.5 seconds.
        enhancedScroller.JumpToDataIndex(index, 0.5f, 0.5f, true, EnhancedScroller.TweenType.linear, scrollerTweenTime);
    }

    // GetNumberOfCells is used by the scroller to know how many cells it will have 
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return characters.Count;
    }

    // used to determine the size of a cell.
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        DataCharacter character = characters[dataIndex];

        // Pack entries may use a different height from character entries.
        if (character.cellPackIndex == -1)
            return cellViewSize;
        else
            return cellPackViewSize;
    }

    // called when a cell view is being retreived
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        //Need to check the item with "dataIndex", because "cellIndex" is not reliable when using CirculEnhancedScroller
        DataCharacter character = characters[dataIndex];

        CharacterTableViewCell cellView = null;
        if (character.cellPackIndex == -1)
        {
            // get a cell view from the enhanced scroller with the prefab type (ride / normal)
            cellView = scroller.GetCellView(cellPrefab) as CharacterTableViewCell;

            // Only the entry whose identifier matches the stored selection gets the selected
            // marker.
            cellView.SetData(this, character, character.identifier == (ObscuredString)playerSelectedCharacterCell);
        }
        else
        {
            // get a cell view from the enhanced scroller with the prefab type (ride / normal)
            cellView = scroller.GetCellView(packCellPrefab) as CharacterTableViewCell;

            cellView.SetData(this, character, character.identifier == (ObscuredString)playerSelectedCharacterCell);
        }

        return cellView;
    }

    public void OnCellClicked(DataCharacter character)
    {
        // The tween is animated here. The stored selection is not changed, and UpdateSelectedIcon
        // is what refreshes it.
        JumpToCell(character.identifier, false);

        characterSelectionViewController.DidSelect(character);
    }

    public bool IsSelected(string identifier)
    {
        return playerSelectedCharacterCell == identifier;
    }
}
