/*
 * Holds back completion of the menu scene until the player's selected character and ride are
 * loaded into the menu player. Start registers with the scene initializer, but only once splash
 * screens are done, and raises the static IsWaitingForCompletion flag. Update then advances one
 * step per frame: it finishes the current tryout, starts the player's init from the selected
 * skins, and waits for full initialization. Complete clears the flag and reports back to the scene
 * initializer.
 */
using UnityEngine;


public class MenuCharacterRideInitialization : MonoBehaviour
{
    private const string MenuCharacterRideInitializationIdentifier = "MenuCharacterRideInitialization";

    [SerializeField]
    private SceneInitializer sceneInitializer;

    [SerializeField]
    private Player playerInstance;

    private bool didFinishTryout;
    private bool isWaitingForPlayerInit;
    /// <summary>
    /// Seconds to wait for the player to report full initialization before completing anyway.
    /// </summary>
    private float waitForPlayerInitTimeLeft = 4f;

    public ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    public PlayerData PlayerData { get { return GameController.PlayerData; } }

    public static bool IsWaitingForCompletion { get; private set; }

    private void Start()
    {
        if (SplashScreenShower.IsDoneWithSplashScreens)
        {
            sceneInitializer.WaitForCompletion(MenuCharacterRideInitializationIdentifier);
        }
        IsWaitingForCompletion = true;
    }

    private void Update()
    {
        if (!IsWaitingForCompletion)
        {
            return;
        }

        if (DataSheet == null || PlayerData == null)
        {
            return;
        }

        // The timeout only counts down after init has started. Until a main character skin with a
        // group other than None is selected, the wait continues with no limit.
        if (PlayerData.CharacterSkinSelections.mainSelectedSkin == null
            || PlayerData.CharacterSkinSelections.mainSelectedSkin.group == CharacterSkinGroup.None)
        {
            return;
        }


        // Each branch runs on its own frame, so the tryout is always finished before the selected
        // skins are read.
        if(!didFinishTryout)
        {
            PlayerData.TryOuts.FinishCurrentTryOut();
            didFinishTryout = true;
        }
        else if(!isWaitingForPlayerInit)
        {
            string characterSkinIdentifier = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            string rideSkinIdentifier = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
            playerInstance.InitByIds(characterSkinIdentifier, rideSkinIdentifier);
            isWaitingForPlayerInit = true;
        }
        else if(playerInstance == null || playerInstance.IsFullyInitialized)
        {
            Complete();
        }
        else
        {
            waitForPlayerInitTimeLeft -= Time.deltaTime;
            if(waitForPlayerInitTimeLeft <= 0)
            {
                Complete();
            }
        }
    }

    private void Complete()
    {
        IsWaitingForCompletion = false;
        sceneInitializer.Complete(MenuCharacterRideInitializationIdentifier);
    }

    /// <summary>
    /// Also completes on destruction, so the scene initializer is notified even if this object goes
    /// away mid-wait.
    /// </summary>
    private void OnDestroy()
    {
        Complete();
    }
}
