/*
 * Each frame blends the fog and global color of several bands into the LightProbes component and
 * pushes the result. Each band is weighted by the inverse fourth power of the camera's x distance
 * to its Weight transform, scaled by 0.001, and the weights are normalized by their sum, so the
 * nearest band dominates.
 */
using UnityEngine;

[RequireComponent(typeof(LightProbes))]
public class LightProbeFader : MonoBehaviour {
	[System.Serializable]
	public struct LightProbeBand
	{
		[ColorUsage(true, true, 0f, 2f, 1f, 1f)]
		public Color GlobalColor;
		public Color FogColor;
		public float FogStartDistance;
		public float FogEndDistance;
		public float FogDensity;
		public Transform Weight;
	}
	
	private LightProbes lightProbe;
	public LightProbeBand[] Bands;
	
	private void Awake()
	{
		lightProbe = GetComponent<LightProbes>();
	}

	private void Update ()
	{
		Fade();
	}
	
	private void Fade()
	{
		float weightSum = 0;
		// The values are sums of weighted contributions, so they start from zero each frame.
		lightProbe.GlobalColor = Color.black;
		lightProbe.FogColor = Color.black;
		lightProbe.FogStartDistance = 0;
		lightProbe.FogEndDistance = 0;
		lightProbe.FogDensity = 0;
		for(int i = 0; i < Bands.Length; i++)
		{
			float d = (Camera.main.transform.position.x - Bands[i].Weight.position.x) * .001f;
			float weight = WeightFunction(d);
			weightSum += weight;
			lightProbe.GlobalColor += Bands[i].GlobalColor * weight;
			lightProbe.FogColor += Bands[i].FogColor * weight;
			lightProbe.FogStartDistance += Bands[i].FogStartDistance * weight;
			lightProbe.FogEndDistance += Bands[i].FogEndDistance * weight;
			lightProbe.FogDensity += Bands[i].FogDensity * weight;
		}
		
		lightProbe.GlobalColor /= weightSum;
		lightProbe.FogColor /= weightSum;
		lightProbe.FogStartDistance /= weightSum;
		lightProbe.FogEndDistance /= weightSum;
		lightProbe.FogDensity /= weightSum;
		lightProbe.UpdateProbes();
	}
	
	private float WeightFunction(float value)
	{
		// Worked example: d = 0.5 gives 16, while d = 1 gives 1. The 1e-30 floor stops a zero
		// distance from dividing by zero and lets that band take over.
		return 1 / Mathf.Max(Mathf.Pow(value, 4), 1e-30f);
	}
}
