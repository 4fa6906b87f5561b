/*
 * Runs a list of TSEventDelegates on a left click or a submit event. If the list is empty at
 * Awake, one delegate with an empty name is added, targeting the nearest TSViewController on this
 * object or its closest ancestor.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;

namespace FENRIREX 
{
	[ExecuteInEditMode]
	[AddComponentMenu("FENRIREX/TS Button Action")]
	public class TSButtonAction : MonoBehaviour, IPointerClickHandler, ISubmitHandler
	{
		public List<TSEventDelegate> onClick = new List<TSEventDelegate>();

		private void Awake()
		{
			if (onClick.Count == 0) 
			{
				TSViewController vc = GetComponent<TSViewController>();
				if (vc != null) 
				{
					TSEventDelegate ted = new TSEventDelegate(vc, string.Empty);
					onClick.Add(ted);
				}
                else
                {
                    for (Transform parent = transform.parent; parent != null; parent = parent.parent)
                    {
                        vc = parent.GetComponent<TSViewController>();
                        if (vc != null)
                        {
                            TSEventDelegate ted = new TSEventDelegate(vc, string.Empty);
                            onClick.Add(ted);
                            break;
                        }
                    }
                }
			}
		}

		public void OnSubmit(BaseEventData eventData) 
		{
			OnClick(eventData);
		}

		public void OnPointerClick(PointerEventData eventData) 
		{
			// Right and middle clicks are ignored. Submit carries no button and always fires.
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			OnClick(eventData);
		}

		private void OnClick(BaseEventData eventData)
		{
			if (onClick != null)
			{
				int i = 0;
				while (i < onClick.Count)
				{
					TSEventDelegate ev = onClick[i];
					if (ev != null)
					{
						// Outside the editor, a throwing delegate is logged and the loop
						// continues. In the editor the exception propagates and skips the
						// remaining delegates.
						if (Application.isEditor == false) 
						{
							try
							{
								ev.Execute();
							}
							catch (System.Exception e) 
							{
								if (e.InnerException != null)
								{
									FENRIREXDebug.LogError(e.InnerException.Message);
								}
								else
								{
									FENRIREXDebug.LogError(e.Message);
								}
							}
						}
						else
						{
							ev.Execute();
						}
                        
						// A delegate can change the list while it runs. If the list shrank past i,
						// the loop stops. If another entry now sits at i, that index runs again
						// without advancing.
						if (i >= onClick.Count)
						{
							break;
						}
						if (onClick[i] != ev)
						{
							continue;
						}
						// One-shot delegates are removed after running, and i stays the same
						// because the next entry shifts into it.
						if (ev.oneShot) 
						{
							onClick.RemoveAt(i);
							continue;
						}
					}
					++i;
				}
			}
		}
	}
}
