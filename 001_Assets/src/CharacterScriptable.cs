using UnityEngine;

/// <summary>
/// Description of a playable character, loaded from "Player/Characters/&lt;identifier&gt;":
/// the prefab to spawn, the skin materials and the body build.
/// </summary>
public class CharacterScriptable : ScriptableObject {
    /// <summary>
    /// Display name of the character.
    /// </summary>
    public string Name;

    /// <summary>
    /// The character prefab (holds the Character component).
    /// </summary>
    public GameObject Prefab;

    /// <summary>
    /// Materials put on the character's skin.
    /// </summary>
    public Material[] Materials;

    /// <summary>
    /// Body build; decides which ride dynamics the character uses.
    /// </summary>
    public CharacterBodyType BodyType;
}
