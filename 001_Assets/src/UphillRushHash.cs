/*
 * Resolves shader property IDs, layer indexes and animator hashes once in static initializers, so
 * other code can pass ints instead of names.
 */
using UnityEngine;

public class UphillRushHash
{
    // PROPERTY IDS
    public static readonly int SHADER_UNIVERSALFLAME = Shader.PropertyToID("_UniversalFlame");
    public static readonly int SHADER_REALTIME = Shader.PropertyToID("_RealTime");

    public static readonly int SHADER_PROBE_TEXTURE = Shader.PropertyToID("_PROBE_TEXTURE");

    public static readonly int SHADER_GLOBAL_COLOR = Shader.PropertyToID("_GLOBAL_COLOR");
    public static readonly int SHADER_GHOST_FADE = Shader.PropertyToID("_GhostFade");


    public static readonly int MATERIAL_TINTCOLOR = Shader.PropertyToID("_TintColor");

    // LAYER INDEXES

    public static readonly int LAYER_TRACK = LayerMask.NameToLayer("Track");
    /// <summary>
    /// NameToLayer returns -1 when no layer with that name is defined in the project settings.
    /// </summary>
    public static readonly int LAYER_OBSTACLE = LayerMask.NameToLayer("Obstacle");
    public static readonly int LAYER_DESTRUCTIBLE = LayerMask.NameToLayer("Destructible");
    public static readonly int LAYER_CHARACTER = LayerMask.NameToLayer("Character");
    public static readonly int LAYER_RIDE = LayerMask.NameToLayer("Ride");
    public static readonly int LAYER_UI = LayerMask.NameToLayer("UI");

    // TAGS
    public static readonly string TAG_IGNORE_FORCES = "IgnoreForces";

    // ANIMATIONS
    public static readonly int ANIMATION_BLINK = Animator.StringToHash("Blink");
    /// <summary>
    /// StringToHash gives the int that Animator methods accept in place of a parameter or state
    /// name.
    /// </summary>
    public static readonly int ANIMATION_ANIMATION = Animator.StringToHash("Animation");
}
