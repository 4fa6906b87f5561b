/*
 * Animates every blend shape on the skinned mesh each frame, starting from a random time offset so
 * that copies do not move in step. Each weight comes from Perlin noise or from a sine wave shifted
 * per shape. Power raises it to sharpen the peaks, and the result is scaled to the 0–100 blend
 * shape range, optionally divided by the sum of all weights.
 */
using UnityEngine;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class Dance : MonoBehaviour
{
    public float Speed = 1;

    [Range(1, 20)]
    public float Power = 1;
    public bool Random;
    public bool Normalized;

    private SkinnedMeshRenderer smr;
    private float offset;
    private float[] weights;

    private void Awake()
    {
        smr = GetComponent<SkinnedMeshRenderer>();
        // One slot more than there are shapes: slot 0 is computed and counted in the sum but never
        // applied, and shape i-1 reads slot i.
        weights = new float[smr.sharedMesh.blendShapeCount + 1];

        offset = UnityEngine.Random.value;
    }

	private void Update()
    {
        float time = (Time.time + offset) * Speed;

        float sumWeights = 0;

        if (Random) {
            for (int i = 0; i < weights.Length; i++)
            {
                float weight = Mathf.Clamp01(Mathf.PerlinNoise(time, i + 0.5f));

                weights[i] = Mathf.Pow(weight, Power);
                sumWeights += weights[i];
            }
        } else {
            for(int i = 0; i < weights.Length; i++)
            {
                // The phase shift spreads the shapes over one cycle; with 4 slots, slot 2 is
                // shifted by 1, half a period, so it peaks when slot 0 is lowest.
                float val = Mathf.Sin((time + (i / (float) weights.Length * 2)) * Mathf.PI);

                weights[i] = Mathf.Pow((val + 1) / 2, Power);
                sumWeights += weights[i];
            }
        }

        if (Normalized) {
            for (int i = 1; i < weights.Length; i++)
            {
                // Because the sum includes slot 0, the applied normalized weights total less than
                // 100.
                float nVal = weights[i] / sumWeights * 100;
                smr.SetBlendShapeWeight(i - 1, nVal);
            }
        } else {
            for (int i = 1; i < weights.Length; i++)
            {
                float nVal = weights[i] * 100;
                smr.SetBlendShapeWeight(i - 1, nVal);
            }
        }
    }
}
