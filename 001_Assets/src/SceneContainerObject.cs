using System.Collections.Generic;
using UnityEngine;

//put this on an object you will be referencing later, assign the name of its scene, we will grab this
//and other scripts can then make use of GetReference("yourscenename");
//this is so we don't litter a bunch of expensive Find() methods and specialized methods for literally
//everything we want to get.
public class SceneContainerObject : MonoBehaviour
{
	private static Dictionary<string, GameObject> ContainerReferences = new Dictionary<string, GameObject>();
	[SerializeField] private bool disableIfLoadingFromElsewhere;
	[SerializeField] private bool disableOnAwake;
	
	//the name of the scene you're placing this container into
	[SerializeField] string startingSceneName = string.Empty; 

	private void Awake()
	{
		if (string.IsNullOrEmpty(startingSceneName))
		{
			Debug.LogError("No starting scene name defined. this is required!");
			return;
		}
		
		ContainerReferences.Add(startingSceneName, gameObject);

		if (disableIfLoadingFromElsewhere)
		{
			if (LoadSceneLoader.IsLoadingFromOtherScene || !TSSceneManager.IsActiveScene(startingSceneName))
			{
				gameObject.SetActive (false);
			}
		}

		if (disableOnAwake)
		{
			gameObject.SetActive(false);
		}
		
	}

	private void OnDestroy()
	{
		ContainerReferences.Remove(startingSceneName);
	}

	public static GameObject GetReference(string param)
	{
		if (ContainerReferences.ContainsKey(param))
		{
			return ContainerReferences[param];
		}

		return null;
	}
}
