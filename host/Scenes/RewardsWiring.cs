// What the reward, chest, prize-wheel and level-up screens need wired: the parts a scene file holds
// that placeholders leave empty (nested panels, fixed-size arrays, lists, the world map's chest slots).
using System;
using System.Collections.Generic;
using System.Linq;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;
using Object = UnityEngine.Object;

public static class RewardsWiring
{
    public const int ChestSlotCount = 3;
    const int WheelPieces = 8;

    public static void Register()
    {
        MenuScenes.MainMenuBuilt += Wire;
    }

    static void Wire(TSNavigationController navigation, MainMenuViewController mainMenu)
    {
        WireScreens(Object.FindObjectsOfType<RewardManager>().First(r => r.gameObject.scene == navigation.gameObject.scene), navigation);
        WireChests(mainMenu.Get<LevelSelectionViewController>("levelSelectionViewController"), navigation);
    }

    /// A scene's reward manager and its screens, made under the navigation so that their own parts
    /// get placeholders too (a race scene's builder may call it before it fills placeholders).
    public static void WireScreens(RewardManager rewards, TSNavigationController navigation)
    {
        var rewardScreen = Screen<RewardViewController>(rewards, "rewardViewController", navigation);
        foreach (string panel in new[] { "rewardPanelOne", "rewardPanelTwo", "buttonSpinAgain" })
        {
            rewardScreen.Set(panel, Panel(rewardScreen, panel));
        }
        // The spin-again button shows only once the screen has found it allowed.
        rewardScreen.Get<object>("buttonSpinAgain").Get<GameObject>("parentGameObject").SetActive(false);
        var wheelScreen = Screen<PrizeWheelViewController>(rewards, "prizeWheelViewController", navigation);
        var wheel = Make<PrizeWheelInteractionController>("PrizeWheel", wheelScreen);
        wheel.Set("Pieces", Pieces<TSEffectsGroup>(wheel, "Piece"))
            .Set("pieceRewardTextValues", Pieces<Text>(wheel, "PieceRewardText"))
            .Set("pieceRewardImageValues", Pieces<Image>(wheel, "PieceRewardImage"));
        wheelScreen.Set("prizeWheelInteractionController", wheel);
        var chestScreen = Screen<ChestRewardViewController>(rewards, "chestRewardViewController", navigation).Set("closedChestTweens", new List<UITweener>());
        // Its reward views for one to four rewards, each with as many panels.
        string[] counts = { "One", "Two", "Three", "Four" };
        for (int n = 1; n <= counts.Length; n++)
        {
            var view = Make<ChestRewardView>("RewardView" + counts[n - 1], chestScreen);
            chestScreen.Set("rewardView" + counts[n - 1], view.Set("chestRewards", ChestPanels(view, n)));
        }
        // A chest of its own for each kind; a tap on it (its hit area's button) opens it, and the
        // double-rewards button doubles the reward by video.
        string[] chests = { "time", "race", "bronze", "silver", "gold" };
        foreach (string chest in chests)
        {
            chestScreen.Set(chest, Make<ChestContainerObject>(chest, chestScreen));
        }
        Engine.FillPlaceholders();
        foreach (string chest in chests)
        {
            chestScreen.Get<ChestContainerObject>(chest).buttonChest.Get<Button>("owningButton").onClick.AddListener(chestScreen.OnOpenChestClick);
        }
        chestScreen.Get<GameObject>("buttonDoubleRewards").AddComponent<Button>().onClick.AddListener(chestScreen.OnDoubleRewardsButtonClick);
        // It shows only once the screen has found it allowed.
        chestScreen.Get<GameObject>("buttonDoubleRewards").SetActive(false);
        // The level-up screen shows the level's rewards (up to diamonds, gold, tickets and a wheel) in panels too.
        var levelUp = Screen<LevelUpViewController>(rewards, "levelUpViewController", navigation);
        var levelUpRewards = Make<ChestRewardView>("LevelUpRewardView", levelUp);
        levelUp.Set("rewardsView", levelUpRewards.Set("chestRewards", ChestPanels(levelUpRewards, 4)));
        Screen<DailyBonusViewController>(rewards, "dailyBonusViewController", navigation);
    }

    /// The world map's chests: the three slots, the free timed chest, the race chest and the ad chest.
    static void WireChests(LevelSelectionViewController levelSelection, TSNavigationController navigation)
    {
        // Its placeholder can land under another screen's part; the world map screen is the navigation's.
        levelSelection.transform.SetParent(navigation.transform, false);
        var slots = new List<ChestSlotView>();
        for (int i = 0; i < ChestSlotCount; i++)
        {
            slots.Add(Make<ChestSlotView>("ChestSlot" + i, levelSelection).Set("slotIndex", i).Set("levelSelectionViewController", levelSelection));
        }
        levelSelection.Set("chestSlots", slots);
        Replace(levelSelection, "timeChestView", Make<TimeChestView>("TimeChestView", levelSelection).Set("chestType", ChestType.Time));
        Replace(levelSelection, "raceChestView", Make<RaceChestView>("RaceChestView", levelSelection).Set("chestType", ChestType.Race));
        Replace(levelSelection, "adChestView", Make<TimeAdChestView>("AdChestView", levelSelection).Set("chestType", ChestType.Time));
        // What a chest skip without enough diamonds offers.
        Replace(levelSelection, "buyDiamondPopupView", StoreWiring.InstantBuyPopup(levelSelection));
        Replace(levelSelection, "storeIAPPopupView", Make<IAPStoreView>("IAPStoreView", levelSelection));
        Engine.FillPlaceholders();
        // A slot's texts sit in the object of their state, a timed chest's countdown on its not-ready
        // button, shown and hidden with them.
        foreach (var slot in slots)
        {
            slot.Get<Text>("textTapToUnlockTime").transform.SetParent(slot.Get<GameObject>("slotTapToUnlock").transform, false);
            slot.Get<Text>("textTimerTimeLeft").transform.SetParent(slot.Get<GameObject>("slotTimer").transform, false);
            slot.Get<Text>("textTimerDiamondCost").transform.SetParent(slot.Get<GameObject>("slotTimer").transform, false);
        }
        foreach (FreeChestController chest in new FreeChestController[] { levelSelection.Get<TimeChestView>("timeChestView"), levelSelection.Get<TimeAdChestView>("adChestView") })
        {
            chest.Get<Text>("textCountdownForChest").transform.SetParent(chest.Get<GameObject>("chestNotReadyButton").transform, false);
        }
    }

    /// A reward screen of the manager, made under the navigation in place of its placeholder.
    static T Screen<T>(RewardManager rewards, string field, TSNavigationController navigation) where T : TSViewController
    {
        var screen = Make<T>(typeof(T).Name, navigation);
        Replace(rewards, field, screen);
        return screen;
    }

    static void Replace(Component owner, string field, Component value)
    {
        var old = owner.Get<Component>(field);
        if (old != null)
        {
            Object.DestroyImmediate(old.gameObject);
        }
        owner.Set(field, value);
    }

    /// A RewardViewController panel (a nested serialized class): its object, value text and image.
    static object Panel(Component screen, string name)
    {
        Type type = screen.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
        object panel = Activator.CreateInstance(type, true);
        var root = new GameObject(name, typeof(RectTransform)).transform;
        root.SetParent(screen.transform, false);
        panel.Set("parentGameObject", root.gameObject)
            .Set("textRewardValue", Make<Text>("TextRewardValue", root))
            .Set("imageReward", Make<Image>("ImageReward", root));
        return panel;
    }

    /// A ChestRewardView's list of panels (a private nested class): each its object, value text and image.
    static System.Collections.IList ChestPanels(ChestRewardView view, int count)
    {
        Type type = typeof(ChestRewardView).GetNestedType("RewardPanel", System.Reflection.BindingFlags.NonPublic);
        var panels = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
        for (int i = 0; i < count; i++)
        {
            var root = new GameObject("Reward" + (i + 1), typeof(RectTransform)).transform;
            root.SetParent(view.transform, false);
            panels.Add(Activator.CreateInstance(type, true).Set("gameObject", root.gameObject)
                .Set("textRewardValue", Make<Text>("TextRewardValue", root))
                .Set("imageReward", Make<Image>("ImageReward", root)));
        }
        return panels;
    }

    static T[] Pieces<T>(Component parent, string name) where T : Component
    {
        return Enumerable.Range(0, WheelPieces).Select(i => Make<T>(name + i, parent)).ToArray();
    }
}
