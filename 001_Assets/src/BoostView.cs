/*
 * Abstract base for a Unity view that shows and hides itself by playing two serialized lists of
 * effect groups. ShowRoutine is a coroutine: it waits one frame, marks the view as showing and
 * plays every in effect. Hide clears the flag and plays every out effect, while DisableGameObject
 * clears the flag and deactivates the object at once. The nested StatUpgradeDescription fills
 * optional UI texts with a title, a current value and an added value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public abstract class BoostView : MonoBehaviour
{
    [SerializeField]
    protected List<TSEffectsGroup> inEffects;

    [SerializeField]
    protected List<TSEffectsGroup> outEffects;

    protected PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    protected ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    public bool IsShowing { get; protected set; }

    /// <summary>
    /// Does nothing when the view is already showing, so starting it twice does not replay the in
    /// effects. The one-frame wait comes before the flag is set.
    /// </summary>
    protected virtual IEnumerator ShowRoutine()
    {
        if (!this.IsShowing)
        {
            yield return null;
            this.IsShowing = true;
            for (int i = 0; i < this.inEffects.Count; i++)
            {
                this.inEffects[i].Play(true);
            }
        }
        yield break;
    }

    public virtual void Hide()
    {
        if (this.IsShowing)
        {
            this.IsShowing = false;
            for (int i = 0; i < this.outEffects.Count; i++)
            {
                this.outEffects[i].Play(true);
            }
        }
    }

    public void DisableGameObject()
    {
        this.IsShowing = false;
        base.gameObject.SetActive(false);
    }

    [Serializable]
    protected class StatUpgradeDescription
    {
        public GameObject container;

        public Text textTitle;

        public Text textCurrentValue;

        public Text textAddedValue;

        public void SetTitle(string newTitle)
        {
            if (this.container != null)
            {
                // A null or empty title hides the whole container, not just the title text.
                this.container.SetActive(!string.IsNullOrEmpty(newTitle));
            }
            if (this.textTitle != null)
            {
                this.textTitle.text = newTitle;
            }
        }

        public void SetValues(float currentValue, float addedValue)
        {
            if (this.textCurrentValue != null)
            {
                this.textCurrentValue.text = currentValue.ToString();
            }
            if (this.textAddedValue != null)
            {
                // A zero added value clears the text instead of showing "+0"; any other value gets
                // a plus prefix, so 5 becomes "+5".
                if (addedValue != 0f)
                {
                    this.textAddedValue.text = "+" + addedValue.ToString();
                }
                else
                {
                    this.textAddedValue.text = string.Empty;
                }
            }
        }
    }
}
