/*
 * Asset holding a level's offset, orientation and list of piece data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Uphill Rush/Level", fileName = "Level")]
public class TrackScriptable : ScriptableObject
{
	public Vector3 Offset;
	public Vector3 Orientation;
	public List<PieceData> Blocks;
}
