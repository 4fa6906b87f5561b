using UnityEngine;

/// <summary>
/// Scrolls the main and normal texture offsets of a material vertically at Speed over time, and
/// resets them to zero when the object is destroyed. Shader property IDs are looked up once and
/// cached.
/// </summary>
public class TankTracks : MonoBehaviour
{
	public Material Material;
	public float Speed;

    private int maintexShaderId = -1;
    private int normalShaderId = -1;

    private int MainTexShaderId
    {
        get
        {
            // The value -1 marks an ID that has not been fetched yet.
            if (maintexShaderId == -1)
            {
                maintexShaderId = Shader.PropertyToID("_MainTex");
            }
            return maintexShaderId;
        }
    }

    private int NormalShaderId
    {
        get
        {
            if (normalShaderId == -1)
            {
                normalShaderId = Shader.PropertyToID("_Normal");
            }
            return normalShaderId;
        }
    }

    private void Update()
	{
		Material.SetTextureOffset(MainTexShaderId, new Vector2(0, Time.time * Speed));
		Material.SetTextureOffset(NormalShaderId, new Vector2(0, Time.time * Speed));
	}

	private void OnDestroy()
	{
        Material.SetTextureOffset(MainTexShaderId, Vector2.zero);
		Material.SetTextureOffset(NormalShaderId, Vector2.zero);
	}
}
