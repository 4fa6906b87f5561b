/*
 * Represents one clickable level on the world map, showing its number, level requirement, stars,
 * lock geometry and a glow effect, and scaling up while selected. The controller resets, numbers,
 * initialises and lock-checks each node in that order. The lock check reads the data sheet and
 * player saves, records newly available levels and sets the star display. Clicks go to the
 * controller, except on a star-locked node, which only shows a popup.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Order of nodes in Neighbours array refers to Left, Up, Right, Down
/// </summary>
[RequireComponent(typeof(Collider))]
public class WorldLevelNode : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Order of nodes in Neighbours array refers to Left, Up, Right, Down
    /// </summary>
    [Tooltip("Left, Up, Right, Down")]
    [SerializeField]
    public WorldLevelNode[] Neighbors;

    [SerializeField]
    private WorldController WorldController;

    [SerializeField]
    private Text IndexText;

    [SerializeField]
    private WorldLevelNodeStars StarsObject;

    [SerializeField]
    private LevelRequirement LevelRequirement;

    [SerializeField]
    private WorldLevelNodeGeometry GeometryObject;

    [SerializeField]
    private GlowRingAnimation NewLevelEffect;

    [SerializeField]
    private float SelectedScale;

    [HideInInspector]
    public Vector3 CameraTargetPosition;

    private int _identifier;
    private bool _selected;
    private bool _new;
    /// <summary>
    /// Nodes start locked; since the setter skips unchanged values, the geometry is updated only
    /// once the value first changes.
    /// </summary>
    private bool _locked = true;

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    public int Identifier
    {
        get
        {
            return _identifier;
        }
        set
        {
            if (_identifier == value)
            {
                return;
            }

            _identifier = value;
            IndexText.text = value.ToString();
        }
    }

    public bool Locked
    {
        get
        {
            return _locked;
        }
        set
        {
            if (_locked == value)
            {
                return;
            }

            _locked = value;
            GeometryObject.Locked = value;
        }
    }

    public bool LockedStars
    {
        get;
        set;
    }

    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            if (_selected == value)
            {
                return;
            }

            _selected = value;

            transform.localScale = Vector3.one * (value ? SelectedScale : 1);
        }
    }

    public bool New
    {
        get
        {
            return _new;
        }
        set
        {
            if (_new == value)
            {
                return;
            }

            _new = value;
            NewLevelEffect.Visible = value;
        }
    }

    /// <summary>
    /// Gets called when the node object is clicked by the user.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // An unlocked node reacts only to a click that does not end a drag. A locked node shows
        // the stars popup if star-locked; otherwise it reports the click, and the controller keeps
        // the current selection.
        if (!eventData.dragging && !Locked)
        {
            WorldController.OnLevelNodeClicked(this);
        }
        else if (Locked)
        {
            if (LockedStars)
            {
                PopupUtil.Show("PopupMoreStars");
            }
            else
            {
                WorldController.OnLevelNodeClicked(this);
            }
        }
    }

    public void Reset()
    {
        // Setting Identifier to 0 also rewrites the index text to 0.
        Identifier = 0;
        Locked = true;
        LockedStars = false;
        Selected = false;
        New = false;
    }

    private IEnumerator Start()
    {
        while (SingleSceneSingleton<WorldController>.Instance == null)
        {
            yield return null;
        }

        // The serialized controller reference is replaced by the singleton once it exists.
        WorldController = SingleSceneSingleton<WorldController>.Instance;
    }

    public void Init()
    {
        if (LevelRequirement)
        {
            // Needs Identifier already set, as Refresh ensures before calling it.
            LevelRequirement.LevelRequired = DataSheet.Levels.GetRequiredLevel(Identifier);
        }
    }

    public void Unlock()
    {
        // Locked itself changes only in NeedsToBeLockedCheck.
        AudioController.Play("sfx_gui_levelunlock");
        PlayerData.WorldmapUnlocks.SetIsUnlocked(Identifier, true);
    }

    public void NeedsToBeLockedCheck()
    {
        // If the data sheet allows the level but the save records no unlock, the unlock is saved
        // with a sound, so the sound plays once per level.
        Locked = DataSheet.Levels.LevelShouldBeLocked(Identifier);

        var levelIsUnlocked = PlayerData.WorldmapUnlocks.GetIsUnlocked(Identifier);

        if (!levelIsUnlocked && !Locked)
        {
            AudioController.Play("sfx_gui_levelunlock");
            PlayerData.WorldmapUnlocks.SetIsUnlocked(Identifier, true);
        }

        // numStars holds the value from GetLevelFastestTimeById, and the data sheet turns that
        // time into a star count.
        float numStars = PlayerData.LevelScores.GetLevelFastestTimeById(Identifier);
        int stars = DataSheet.Levels.GetLevelStarCountByTime(Identifier, numStars);

        // A stored time of exactly 3600 turns the glow on and becomes float.MaxValue, so no stars
        // show; a time of 0 or less also gives -1.
        if (numStars == 3600)
        {
            NewLevelEffect.Visible = true;
            numStars = float.MaxValue;
        }
        else
        {
            NewLevelEffect.Visible = false;
        }

        StarsObject.Stars = (numStars > 0 && numStars != float.MaxValue) ? stars : -1;

        // Any unlocked node left at -1 stars shows the glow, whichever case produced the -1.
        if (StarsObject.Stars == -1 && !Locked)
        {
            NewLevelEffect.Visible = true;
        }
    }
}
