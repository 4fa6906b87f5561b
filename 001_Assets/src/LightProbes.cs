/*
 * Holds scene lighting settings and pushes them to global shader values and RenderSettings in
 * UpdateProbes; it registers itself as the scene's singleton. It reapplies the settings when
 * enabled and when edited in the Inspector, and every frame only outside play mode. During play,
 * callers such as LightProbeFader invoke UpdateProbes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightProbes : SingleSceneSingleton<LightProbes> {
	public Texture2D ProbeTexture;
	public Material Skybox;
    [Header("Fog Settings")]
    public bool IsFogEnabled;
    public Color FogColor;
    public float FogStartDistance;
    public float FogEndDistance;
    public float FogDensity;
    [ColorUsage(true, true, 0f, 2f, 1f, 1f)]
    public Color GlobalColor = Color.white;
    public FogMode FogMode = FogMode.Linear;
    
    public void UpdateProbes() {
        // Without a texture the global probe texture keeps whatever value was set before.
        if (ProbeTexture != null)
        {
            Shader.SetGlobalTexture(UphillRushHash.SHADER_PROBE_TEXTURE, ProbeTexture);
        }
		
		Shader.SetGlobalColor(UphillRushHash.SHADER_GLOBAL_COLOR, GlobalColor);
		RenderSettings.skybox = Skybox;
		RenderSettings.fog = IsFogEnabled;
		RenderSettings.fogColor = FogColor;
		RenderSettings.fogMode = FogMode;
		RenderSettings.fogStartDistance = FogStartDistance;
		RenderSettings.fogEndDistance = FogEndDistance;
		RenderSettings.fogDensity = FogDensity;
    }
    
	protected override void Awake ()
    {
		SetInstance(this);
	}

    private void OnEnable()
    {
        UpdateProbes();
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            UpdateProbes();
        }
    }

    private void OnValidate()
    {
        UpdateProbes();
    }
}
