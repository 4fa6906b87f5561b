using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Controls the character and its functionality.
/// </summary>
[RequireComponent(typeof(Animator))]
public class Character : MonoBehaviour {
    /// <summary>
    /// The player this characters belongs to.
    /// </summary>
    public Player Player;

    /// <summary>
    /// Uptight reference to ride's inverse kinematics controller.
    /// </summary>
    public RideIKController RideIK;

    /// <summary>
    /// The skin of this character.
    /// </summary>
    public SkinnedMeshRenderer Skin;

    /// <summary>
    /// A reference to this character's shield object.
    /// </summary>
    public GameObject ShieldObject;

    /// <summary>
    /// Default head config of this character.
    /// </summary>
    [SerializeField] private CharacterHead Head;

    /// <summary>
    /// Rigidbodies used for collision and enabled when the character dies.
    /// </summary>
    [SerializeField] private Rigidbody[] Limbs;

    /// <summary>
    /// Anchors for inverse kinematics.
    /// </summary>
    [SerializeField] private Transform[] IKAnchors;

    /// <summary>
    /// The camera that follows player after its character's death.
    /// </summary>
    [SerializeField] private Camera FollowingCamera;

    /// <summary>
    /// Determines if character is alive.
    /// </summary>
    public bool IsAlive;

    /// <summary>
    /// Determines if character can't collide with stuff.
    /// </summary>
    public bool IsInvincible = false;

    /// <summary>
    /// Boolean toggle that can be used to make the character invincible
    /// </summary>
    public static bool IsInvincibleCheat = false;

    private Animator animator;

    private bool IsIKInitializing = true;
    private bool IsReadyForIKSampling = false;
    private Vector3[] IKPositions = new Vector3[4];
    private Quaternion[] IKRotations = new Quaternion[4];
    private Vector3 OriginalPosition;
    private Quaternion OriginalRotation;

    /// <summary>
    /// Balance stat of the character.
    /// </summary>
    [Header("Stats"), Range(1, 20)]
    public int Balance = 1;

    /// <summary>
    /// Boost stat of the character.
    /// </summary>
    [Range(1, 20)]
    public int Boost = 1;

    /// <summary>
    /// Max boost chain of the character.
    /// </summary>
    [Range(1, 5)]
    public int MaxBoostChain = 1;

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    public CharacterScriptable CharData { get; private set; }

    /// <summary>
    /// Unity's Awake method.
    /// </summary>
    private void Awake () {
        if (animator == null)
            animator = GetComponent<Animator>();

        for (int i = 0; i < Limbs.Length; i++)
            Limbs[i].detectCollisions = false;

        UpdateStats();
    }

    /// <summary>
    /// Unity's OnEnable method.
    /// </summary>
    private void OnEnable () {
        InitIK();
    }

    /// <summary>
    /// Updates stats from player data.
    /// </summary>
    private void UpdateStats () {
        if (PlayerData == null || DataSheet == null) {
            Debug.LogWarning("PlayerData == null || DataSheet == null");
            return;
        }

        string characterId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        DataCharacter defaultStats = DataSheet.Characters.GetCharacterById(characterId);
        PlayerCharacterUnlock characterUnlock = PlayerData.CharacterUnlocks.GetCharacterById(characterId);

        if (defaultStats == null)
            return;

        int balanceLevel = defaultStats.startingStatOne;
        int boostLevel = defaultStats.startingStatTwo;

        if (characterUnlock != null) {
            balanceLevel += (int)characterUnlock.statOneUpgradeCounter;
            boostLevel += (int)characterUnlock.statTwoUpgradeCounter;
        }

        DataStatUpgrade balanceUpgrade = DataSheet.StatUpgrades.GetStatUpgradeForLevel(balanceLevel);
        DataStatUpgrade boostUpgrade = DataSheet.StatUpgrades.GetStatUpgradeForLevel(boostLevel);

        if (balanceUpgrade == null || boostUpgrade == null)
            return;

        DataStatUpgrade.StatEffect balanceEffect = balanceUpgrade.GetStatEffect(true, 1);
        DataStatUpgrade.StatEffect boostEffect = boostUpgrade.GetStatEffect(true, 2);

        if (balanceEffect == null || boostEffect == null)
            return;

        Balance = Mathf.RoundToInt(balanceEffect.value1);
        Boost = Mathf.RoundToInt(boostEffect.value1);
        MaxBoostChain = Mathf.RoundToInt(boostEffect.value2);
    }

    /// <summary>
    /// Inits data.
    /// </summary>
    /// <param name="characterData">Character data the character should init with.</param>
    public void Init (CharacterScriptable characterData) {
        this.CharData = characterData;
        this.Skin.materials = characterData.Materials;
    }

    /// <summary>
    /// Handles head object getting hit and thus causing the player to lose.
    /// </summary>
    public void OnHitHead () {
        if (IsInvincible || IsInvincibleCheat)
            return;

        if (Player == null)
            return;

        if (IsAlive && LevelManager.Instance.GameState != GameState.Paused) {
            SetAlive(false);
            Player.SetCollisionBetweenCharacterAndRide(true);
            Physics.IgnoreLayerCollision(UphillRushHash.LAYER_RIDE, UphillRushHash.LAYER_CHARACTER, false);
            LevelManager.Instance.MainCamera.SetCamera(FollowingCamera, 0.5f, MainCamera.Blender.FadeCurve.EaseOut);
            if(LevelManager.Instance.GameState == GameState.Game)
                LevelManager.Instance.OnGameOver(GameOverReason.HitHead);
        }
    }

    /// <summary>
    /// Makes the character alive. (Enables Animator component and changes parent)
    /// </summary>
    private void SetAlive (bool alive) {
        // Character lives while in head container
        if (IsAlive != alive) {
            if (!alive) {
                this.transform.SetParent(null);
            } else if (Player) {
                this.transform.SetParent(Player.characterContainer);
                this.transform.localPosition = Vector3.zero;
                this.transform.localRotation = Quaternion.identity;
            }

            // Active independent rigidbodies
            for (int i = 0; i < Limbs.Length; i++) {
                if (Limbs[i]) {
                    Limbs[i].isKinematic = alive;
                    Limbs[i].detectCollisions = !alive;
                    // Fling out rigidbodies when dying
                    if (!alive && Player) {
                        Limbs[i].velocity = Player.PhysicalPlayer.rigidbody.GetPointVelocity(Limbs[i].position);
                        Limbs[i].angularVelocity = Player.PhysicalPlayer.rigidbody.angularVelocity;
                    }
                }
            }

            animator.enabled = alive;
            IsAlive = alive;
        }
    }

    /// <summary>
    /// Unity's OnAnimatorMove method.
    /// </summary>
    private void OnAnimatorMove () {
    }

    /// <summary>
    /// Called to init Inverse Kinematics after animator action.
    /// </summary>
    public void InitIK () {
        IsIKInitializing = true;
        IsReadyForIKSampling = false;
        if (RideIK) {
            animator.Play(RideIK.Pose.ToString());
            IsReadyForIKSampling = true;
        }
    }

    /// <summary>
    /// Turns Inverse Kinematics on or off.
    /// </summary>
    private void SetIK (bool on) {
        for (int i = 0; i < 4; i++)
            if (IKAnchors[i]) {
                float ikValue = on ? 1 : 0;
                animator.SetIKPositionWeight((AvatarIKGoal)i, ikValue);
                animator.SetIKRotationWeight((AvatarIKGoal)i, ikValue);
            }
    }

    /// <summary>
    /// Unity's OnAnimatorIK method.
    /// </summary>
    private void OnAnimatorIK () {
        if (IsIKInitializing) {
            OriginalPosition = this.transform.worldToLocalMatrix.MultiplyPoint3x4(animator.bodyPosition);
            OriginalRotation = Quaternion.Inverse(this.transform.rotation) * animator.bodyRotation;

            SetIK(false);

            if (IsReadyForIKSampling) {
                for (int i = 0; i < 4; i++) {
                    IKPositions[i] = this.transform.worldToLocalMatrix.MultiplyPoint3x4(IKAnchors[i].transform.position);
                    IKRotations[i] = Quaternion.Inverse(this.transform.rotation) * IKAnchors[i].rotation;
                }

                IsIKInitializing = false;
            }
        }

        if (IsAlive && RideIK) {
            int anchorDynamicsIndex = 0;
            int rigDynamicsIndex = 0;

            if ((this.CharData != null) && (this.CharData.BodyType == CharacterBodyType.Bunny)) {
                anchorDynamicsIndex = 1;
                rigDynamicsIndex = 4;
            }

            animator.bodyPosition = RideIK.transform.localToWorldMatrix.MultiplyPoint3x4(OriginalPosition + Vector3.Scale(Player.SpringDynamics.LocalPosition, RideIK.BodyDynamics[anchorDynamicsIndex]));
            animator.bodyRotation = RideIK.transform.rotation * Player.SpringDynamics.LocalRotation * OriginalRotation;
            SetIK(true);
            for (int i = 0; i < 4; i++) {
                animator.SetIKPosition((AvatarIKGoal)i, RideIK.transform.localToWorldMatrix.MultiplyPoint3x4(IKPositions[i] + Vector3.Scale(
                    Player.SpringDynamics.LocalPosition, RideIK.IKDynamics[i+rigDynamicsIndex])));
                animator.SetIKRotation((AvatarIKGoal)i, RideIK.transform.rotation * IKRotations[i]);
            }

            if (Player.IsMenuPlayer) {
                animator.SetLookAtWeight(1f, 0f, 0.4f, 0.8f);
                var cam = Camera.main;
                if( cam != null ){
                    animator.SetLookAtPosition( cam.transform.position );
                }
            } else {
                animator.SetLookAtWeight(0);
            }
        }
    }

    /// <summary>
    /// Aligns given head collider with animated character's head collider.
    /// </summary>
    public void AlignWithHeadCollider (ref SphereCollider collider) {
        collider.center = Head.Collider.center;
        collider.transform.position = Head.transform.position;
        collider.transform.rotation = Head.transform.rotation;
    }
}
