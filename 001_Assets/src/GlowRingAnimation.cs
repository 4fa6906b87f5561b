/*
 * Shows and hides a ring mesh with a scale animation and a particle effect. Setting Visible
 * replaces any running coroutine with one that drives Animation from its current value to 1 or 0
 * over RevealSpeed or HideSpeed, which Animate uses as seconds. Particles start or stop even on
 * inactive objects, where the animation is skipped.
 */
using UnityEngine;
using System.Collections;

public class GlowRingAnimation : MonoBehaviour {
	[SerializeField] private ParticleSystem ParticleSystem;
	[SerializeField] private float RevealSpeed;
	[SerializeField] private float HideSpeed;
	
	private bool _Visible;
	public bool Visible
	{
		get { return _Visible; }
		set 
		{
			if(_Visible != value)
			{
				_Visible = value;
				if(gameObject.activeInHierarchy)
				{
					if(ActiveAnimation != null) { StopCoroutine(ActiveAnimation); }
					ActiveAnimation = StartCoroutine(Animate(_Animation, _Visible ? 1 : 0, _Visible ? RevealSpeed : HideSpeed));
				}
				
				if(_Visible) { ParticleSystem.Play(); }
				else { ParticleSystem.Stop(); }
			}
		}
	}
	
	private float _Animation;
	public float Animation
	{
		get { return _Animation; }
		set 
		{ 
			_Animation = value;
			
			if(!meshRenderer) { return; }
			
			meshRenderer.enabled = _Animation != 0;
			if(meshRenderer.enabled)
			{
				// Ease-out curve: 0.5 becomes 0.75, giving a scale of (0.75, 1.33, 0.75), so the
				// ring stays tall while it is narrow.
				float f = 1 - Mathf.Pow(1 - _Animation, 2);
				transform.localScale = new Vector3(f, 1 / f, f);
			}
		}
	}
	
	private Coroutine ActiveAnimation;
	
	private MeshRenderer meshRenderer;
	
	private void Awake()
	{
		meshRenderer = GetComponent<MeshRenderer>();
	}
	
	private IEnumerator Animate(float start, float end, float duration)
	{
		float startTime = Time.time;
		float normTime = 0f;
		do
		{
			// A duration of zero or less jumps straight to the end value in the first frame.
			if(duration > 0) { normTime = Mathf.Min((Time.time - startTime) / duration, 1); }
			else { normTime = 1; }
			
			Animation = Mathf.Lerp(start, end, normTime);
			yield return 0;
		} while(normTime != 1);
	}
}
