/*
 * Plays effect groups when the tab bar is enabled and disabled. It also tracks which tab is
 * selected, switches each tab's image to match and raises onTabBarSelectionChanged with the chosen
 * index.
 */
using FENRIREX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds functionality to TabBarMenu_Prefab, handles functions such as Show object X / hide object Y 
/// when pressing module A button, or when method Select(index) is called.
/// </summary>
public class TabBarMenuHandler : MonoBehaviour
{
    [Header("Effects")]
    [SerializeField] List<TSEffectsGroup> effectsOnEnable = new List<TSEffectsGroup>();
    [SerializeField] List<TSEffectsGroup> effectsOnDisable = new List<TSEffectsGroup>();

    [SerializeField] bool alwaysRaiseEvent;

    [SerializeField] bool disableSelected = true;
    int currentSelectedIndex = -1;
    public delegate void OnTabBarSelectionEvent(int index);
    public event OnTabBarSelectionEvent onTabBarSelectionChanged;
    [SerializeField] List<TabBarObject> selectionList = new List<TabBarObject>();

    [System.Serializable]
    public class TabBarObject
    {
        public GameObject selectedImage;
    }

    private void OnEnable()
    {
        StartCoroutine(ShowEnableEffectsAfterFrameDelay());
    }

    private void OnDisable()
    {
        ShowDisableEffects();
    }

    /// <summary>
    /// Waits one frame before playing, so the enable effects start only after the enabling frame.
    /// Disable effects play at once.
    /// </summary>
    IEnumerator ShowEnableEffectsAfterFrameDelay()
	{
		yield return null;
        
        for (int i = 0; i < effectsOnEnable.Count; i++)
        {
            effectsOnEnable[i].Play(true);
        }
    }

    void ShowDisableEffects()
    {
        for (int i = 0; i < effectsOnDisable.Count; i++)
        {
            effectsOnDisable[i].Play(true);
        }
    }

    /// <summary>
    /// currentSelectedIndex starts at -1, so the first call with any index goes through. Repeating
    /// the current index does nothing unless alwaysRaiseEvent is set.
    /// </summary>
    public void Select(int index)
    {
        if (currentSelectedIndex == index && !alwaysRaiseEvent)
            return;

        currentSelectedIndex = index;

        if (disableSelected)
        {
            for (int i = 0; i < selectionList.Count; i++)
            {
                // The image is active on every tab except the chosen one. With an out-of-range
                // index, all images end up active.
                selectionList[i].selectedImage.SetActive(i != index);
            }
        }

        if (onTabBarSelectionChanged != null)
        {
            onTabBarSelectionChanged.Invoke(index);
        }
    }
}
