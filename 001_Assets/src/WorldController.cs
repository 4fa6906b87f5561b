/*
 * Drives the level selection map. Once data and the three world containers are ready, it gathers
 * the level nodes, numbers them in order, refreshes their lock and star state and selects the
 * player's current level. Selecting moves the camera and avatar and notifies the level selection
 * view. Arrow keys step through each node's neighbors, and drags pan the camera with a decaying
 * slide after release. A view popup or a showing reward screen blocks keyboard input, and a view
 * popup also blocks selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.EventSystems;

public class WorldController : SingleSceneSingleton<WorldController>, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private List<WorldLevelNode> Nodes = new List<WorldLevelNode>();

    private LevelSelectionViewController levelSelectionViewController;
    private LevelGateViewController levelGatePopup;

    [SerializeField]
    private WorldLevelNode SelectedNode;

    /// <summary>
    /// Kept between ReconnectEdgeWorldNodes calls, so a later pass first compares against the last
    /// node of the previous pass.
    /// </summary>
    private WorldLevelNode lastNodeRegistered;
    private Camera cachedCamera;

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private RewardManager RewardManager
    {
        get { return SingleSceneSingleton<RewardManager>.Instance; }
    }

    public int PlayerLevel
    {
        get; private set;
    }

    public bool IsInitialised
    {
        get; private set;
    }

    protected override void Awake()
    {
        IsInitialised = false;
        SetInstance(this);
    }

    private IEnumerator Start()
    {
        yield return null;

        while (DataSheet == null || PlayerData == null)
        {
            yield return null;
        }

        while (!HasWorldLevelselectionsLoaded())
        {
            yield return null;
        }

        yield return null;

        cachedCamera = Camera.main;

        // The saved index is one-based here: selectedLevelIndex 5 becomes index 4, the node with
        // Identifier 5. Out-of-range values fall back to the first node.
        int playerLevelIndex = PlayerData.selectedLevelIndex;
        playerLevelIndex--;

        FillNodesList();
        Refresh();

        if (Nodes.Count <= playerLevelIndex || playerLevelIndex < 0)
        {
            playerLevelIndex = 0;
        }

        // IsInitialised is still false, so Select accepts this node even if locked, and it snaps
        // camera and avatar without a sound.
        Select(Nodes[playerLevelIndex], instant: true);
        IsInitialised = true;
    }

    private void OnEnable()
    {
        if (IsInitialised)
        {
            Refresh();
        }
    }

    public void OnLevelNodeClicked(WorldLevelNode node)
    {
        if (RewardManager.RewardScreenIsShowing)
        {
            return;
        }

        Select(node, showStart: true);
    }

    public void SelectAndUnlockNextNode()
    {
        // Looks for the node one above the saved index, e.g. 7 finds node 8. If the saved index
        // already equals the node count, there is no next node.
        int nextLevelIdentifier = PlayerData.selectedLevelIndex + 1;

        if (nextLevelIdentifier > Nodes.Count)
        {
            return;
        }

        WorldLevelNode worldLevelNode = null;
        for (int i = 0; i < Nodes.Count; i++)
        {
            var node = Nodes[i];

            if (node == null)
            {
                continue;
            }

            if (node.Identifier == nextLevelIdentifier)
            {
                worldLevelNode = node;
                break;
            }
        }

        if (worldLevelNode == null)
        {
            return;
        }

        // Unlock only records the unlock and plays a sound; the lock check then sets Locked from
        // the data sheet. Player data is saved before the node is selected.
        worldLevelNode.Unlock();
        worldLevelNode.NeedsToBeLockedCheck();

        Singleton<GameController>.Instance.SavePlayerData(false, null);

        Select(worldLevelNode, instant: true);
    }

    public void UnlockLevel(int levelIdentifier)
    {
        for (int i = 0; i < Nodes.Count; i++)
        {
            var node = Nodes[i];

            if (node == null)
            {
                continue;
            }

            if (node.Identifier == levelIdentifier)
            {
                node.Unlock();
                node.NeedsToBeLockedCheck();
            }
        }
    }

    public void Select(WorldLevelNode target, bool instant = false, bool showStart = false)
    {
        // The view controller and gate popup are looked up by name on first use and cached; a
        // failed lookup is retried on the next call.
        if (levelSelectionViewController == null)
        {
            var levelSelectionVC = SceneContainerObject.GetReference("LevelSelectionViewController");

            if (levelSelectionVC != null)
            {
                levelSelectionViewController = levelSelectionVC.GetComponent<LevelSelectionViewController>();
            }
        }

        if (levelGatePopup == null)
        {
            var levelGate = SceneContainerObject.GetReference("LevelGatePopup");

            if (levelGate != null)
            {
                levelGatePopup = levelGate.GetComponent<LevelGateViewController>();
            }
        }

        if (levelSelectionViewController != null && levelSelectionViewController.IsShowingPopup)
        {
            return;
        }

        bool triggerInstant = instant;

        // The selection moves only to a different node that is unlocked, or to any node before
        // initialisation. Otherwise the view is still notified, but with instant forced true, e.g.
        // for a locked node or the current one.
        if (target != SelectedNode && (!target.Locked || !IsInitialised))
        {
            if (SelectedNode)
            {
                SelectedNode.Selected = false;
            }

            target.Selected = true;

            SelectedNode = target;

            if (!instant)
            {
                AudioController.Play("sfx_gui_levelselect");
            }

            SingleSceneSingleton<WorldCamera>.Instance.SetTarget(SelectedNode.transform.position, instant);
            SingleSceneSingleton<WorldAvatar>.Instance.JumpTo(SelectedNode.transform.position, instant);
        }
        else
        {
            triggerInstant = true;
        }

        if (levelSelectionViewController != null)
        {
            levelSelectionViewController.OnLevelNodeSelected(target, triggerInstant, showStart);
        }
    }

    public void Refresh()
    {
        // Three passes: reset all nodes, then number each node and read its requirement, then run
        // the lock checks. Numbering must come first because Init and the lock checks look data up
        // by Identifier.
        for (int i = 0; i < Nodes.Count; i++)
        {
            var node = Nodes[i];

            if (node == null)
            {
                continue;
            }

            node.Reset();
        }

        // Nodes are reset before this check, so with data missing they stay locked and numbered 0.
        if (DataSheet == null || PlayerData == null)
        {
            Debug.LogError("Unable to refresh, data not yet loaded!");
            return;
        }
        
        for (int i = 0; i < Nodes.Count; i++)
        {
            var node = Nodes[i];
            
            if (node == null)
            {
                continue;
            }

            node.Identifier = i + 1;

            node.Init();
        }

        for (int i = 0; i < Nodes.Count; i++)
        {
            var node = Nodes[i];

            if (node == null)
            {
                continue;
            }

            node.NeedsToBeLockedCheck();
        }

        // Runs last because it matches nodes by their newly assigned identifiers.
        ReconnectEdgeWorldNodes();
    }

    public void ShowLevelGatePopup(int playerLevel, int requiredLevel)
    {
        if (!levelGatePopup.IsShowing)
        {
            levelGatePopup.StartTransitionIn(playerLevel, requiredLevel);
        }
    }

    private Vector3 beginDragPosition;
    private Vector3 dragVelocity;

    private bool isDragging;
    private bool draggedFrame;

    public void Update()
    {
        // A drag held with no OnDrag since the last Update counts as a still pointer, so releasing
        // then gives no slide. draggedFrame is cleared every frame.
        if (isDragging && !draggedFrame)
        {
            dragVelocity = Vector3.zero;
        }
        draggedFrame = false;

        if (levelSelectionViewController != null && levelSelectionViewController.IsShowingPopup)
        {
            return;
        }

        if (SingleSceneSingleton<RewardManager>.Exists && RewardManager.RewardScreenIsShowing)
        {
            return;
        }

        // Indices follow Neighbors: 0 left, 1 up, 2 right, 3 down; -1 means no key. If several are
        // pressed in one frame, Down wins as the last check.
        int direction = -1;

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            direction = 0;
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            direction = 1;
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            direction = 2;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            direction = 3;
        }

        if (direction != -1 && SelectedNode != null)
        {
            WorldLevelNode node = SelectedNode.Neighbors[direction];

            if (node != null)
            {
                if (!node.Locked)
                {
                    Select(node);
                }
                else
                {
                    if (node.LockedStars)
                    {
                        PopupUtil.Show("PopupMoreStars");
                    }
                    else
                    {
                        PopupUtil.Show("PopupPlayLevelBefore");
                    }
                }
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (cachedCamera == null)
        {
            return;
        }

        isDragging = true;

        if (slideCoroutine != null)
        {
            StopCoroutine(slideCoroutine);
            slideCoroutine = null;
        }

        RaycastHit hit;
        // If the ray hits nothing, the grabbed point from the previous drag is kept.
        if (Physics.Raycast(cachedCamera.ScreenPointToRay(eventData.position), out hit))
        {
            beginDragPosition = hit.point;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (TutorialManager.TutorialState != TutorialState.NONE || cachedCamera == null)
        {
            return;
        }

        Vector3 position = eventData.position;

        // The negated camera-space z of the grabbed point is its depth in front of the camera, so
        // the pointer maps onto a plane at that depth.
        position.z = -cachedCamera.worldToCameraMatrix.MultiplyPoint3x4(beginDragPosition).z;

        Vector3 newPos = cachedCamera.ScreenToWorldPoint(position);

        // Moving the camera by the gap between the grabbed point and the pointer's world point
        // keeps the grabbed point under the pointer. Dividing by deltaTime turns the gap into a
        // per-second velocity.
        dragVelocity = beginDragPosition - newPos;
        SingleSceneSingleton<WorldCamera>.Instance.MoveTarget(beginDragPosition - newPos, true);

        dragVelocity /= Time.deltaTime;
        draggedFrame = true;
    }

    private Coroutine slideCoroutine;
    public void OnEndDrag(PointerEventData eventData)
    {
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        isDragging = false;
        slideCoroutine = StartCoroutine(SlideAfterRelease());
    }

    private IEnumerator SlideAfterRelease()
    {
        // The velocity decays by e^(-dt/0.1) each frame, about 0.85 at dt 1/60. Sliding stops once
        // squared speed reaches 0.1, a speed of about 0.32.
        while (dragVelocity.sqrMagnitude > 0.1f)
        {
            dragVelocity *= Mathf.Exp(-Time.deltaTime / 0.1f);

            SingleSceneSingleton<WorldCamera>.Instance.MoveTarget(dragVelocity * Time.deltaTime, true);
            yield return 0;
        }
    }

    private void FillNodesList()
    {
        var worldOneNodeContainer = SceneContainerObject.GetReference("Level_selection_world1");
        var worldTwoNodeContainer = SceneContainerObject.GetReference("Level_selection_world2");
        var worldThreeNodeContainer = SceneContainerObject.GetReference("Level_selection_world3");

        // Containers are read in the order world one, two, three, and each container's list order
        // is kept; this order fixes the identifiers Refresh assigns.
        if (worldOneNodeContainer)
        {
            ProcessNodesInContainerObject(worldOneNodeContainer);
        }

        if (worldTwoNodeContainer)
        {
            ProcessNodesInContainerObject(worldTwoNodeContainer);
        }

        if (worldThreeNodeContainer)
        {
            ProcessNodesInContainerObject(worldThreeNodeContainer);
        }
    }

    private void ProcessNodesInContainerObject(GameObject worldcontainerObject)
    {
        if (worldcontainerObject == null)
        {
            return;
        }

        var worldlevelContainer = worldcontainerObject.GetComponent<LevelNodesContainer>();

        if (worldlevelContainer == null)
        {
            return;
        }

        for (int j = 0; j < worldlevelContainer.levelNodes.Count; j++)
        {
            var worldNode = worldlevelContainer.levelNodes[j];
            if (!Nodes.Contains(worldNode))
            {
                Nodes.Add(worldNode);
            }
        }
    }

    private void ReconnectEdgeWorldNodes()
    {
        for (int i = 0; i < Nodes.Count; i++)
        {
            var node = Nodes[i];

            if (node == null)
            {
                continue;
            }

            int identifier = node.Identifier;
            int previousIdentifier = lastNodeRegistered != null ? lastNodeRegistered.Identifier : -1;

            // When node 21 follows node 20, or 41 follows 40, in the list, the later node's left
            // neighbor becomes the earlier node and the earlier node's right neighbor becomes the
            // later node.
            if ((identifier == 21 && previousIdentifier == 20) || (identifier == 41 && previousIdentifier == 40))
            {
                node.Neighbors[0] = lastNodeRegistered;
                lastNodeRegistered.Neighbors[2] = node;
            }

            lastNodeRegistered = node;
        }
    }
    
    /// <summary>
    /// Checks that the three world containers and the level selection object can all be found by
    /// name; Start and the scene loader poll it each frame.
    /// </summary>
    public static bool HasWorldLevelselectionsLoaded()
    {
        var world1 = SceneContainerObject.GetReference("Level_selection_world1");
        var world2 = SceneContainerObject.GetReference("Level_selection_world2");
        var world3 = SceneContainerObject.GetReference("Level_selection_world3");
        var scene = SceneContainerObject.GetReference("Level_selection");

        return world1 != null && world2 != null && world3 != null && scene != null;
    }
}
