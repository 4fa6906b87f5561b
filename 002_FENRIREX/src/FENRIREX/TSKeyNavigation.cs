/*
 * Moves the EventSystem selection to this object when it is enabled with startsSelected set, or
 * when it is clicked or submitted while its onClick object is active, so pointer input and key or
 * controller navigation keep one current selection. Clicks and submits both pass through the same
 * virtual OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENRIREX
{
    /// <summary>
    /// This script goes on any object that you want to be the current object selected after a submit
    /// event occurs, or when clicked. When you click, the UI doesn't know about the click, so using
    /// this allows the UI to know about clicks and set them as the current UI object so as not to
    /// disrupt the normal flow of UI navigation.
    /// </summary>
    [AddComponentMenu("FENRIREX/TS Key Navigation")]
    public class TSKeyNavigation : MonoBehaviour, IPointerClickHandler, ISubmitHandler
    {
        /// <summary>
        /// Whether this object is selected by default. Best to avoid having multiple objects
        /// trying to do this.
        /// </summary>
        [SerializeField]
        [Tooltip("When this object is activated, it will be the newly selected object.")]
        bool startsSelected = false;

        /// <summary>
        /// If there is an object that should be activated on click, place it here.
        /// </summary>
        [SerializeField]
        [Tooltip("Which object will get selected on click.")]
        GameObject onClick = null;

        /// <summary>
        /// Sets the object to be newly selected when it's activated.
        /// </summary>
        protected virtual void OnEnable()
        {
            // Runs on every enable, so switching the object off and on again takes the selection
            // back.
            if (this.startsSelected)
            {
                UGUIUtil.SetSelectedGameObject(gameObject);
            }
        }

        /// <summary>
        /// Makes this object selected when clicked, provided its onClick object is set and active.
        /// </summary>
        protected virtual void OnClick(BaseEventData eventData)
        {
            // The object selected is always this one; onClick only gates the call, so a missing or
            // inactive onClick makes clicks and submits do nothing.
            if (this.gameObject.activeInHierarchy && this.onClick != null && this.onClick.activeInHierarchy)
            {
                UGUIUtil.SetSelectedGameObject(gameObject);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Mouse clicks and keyboard or controller submits share one path.
            OnClick(eventData);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            OnClick(eventData);
        }
    }
}
