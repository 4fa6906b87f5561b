/*
 * On pointer click, asks the scene's TrackManager singleton to save all loaded tracks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SaveButton : MonoBehaviour, IPointerClickHandler
{

	public void OnPointerClick(PointerEventData eventData)
	{
        SingleSceneSingleton<TrackManager>.Instance.Save();
	}

}
