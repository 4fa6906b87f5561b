/*
 * Serializable pair linking a daily challenge league to a sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DailyChallengeSpritePair
{
    public DailyChallengeLeague League;
    public Sprite sprite;
}
