/*
 * Describes a boundary between track segments: its type picks segment meshes, colour tints render
 * vertices, and speed and acceleration are interpolated across each segment.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackSegmentKnot
{
	public static Color Gray4 = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public static TrackSegmentKnot Default = new TrackSegmentKnot(KnotType.Open, Gray4, 0.0f, 0.0f);

	public const int typeCount = 4;
	public KnotType Type = KnotType.Open;
	public Color Color = Gray4;
	public float Speed;
	public float Acceleration;

	/// <summary>
	/// Acceleration takes the same value as speed.
	/// </summary>
	public TrackSegmentKnot(KnotType type, Color color, float speed)
	{
		Type = type;
		Color = color;
		Speed = speed;
		Acceleration = speed;
	}

	public TrackSegmentKnot(KnotType type, Color color, float speed, float acceleration)
	{
		Type = type;
		Color = color;
		Speed = speed;
		Acceleration = acceleration;
	}

	public TrackSegmentKnot Copy()
	{
		return new TrackSegmentKnot(Type, Color, Speed, Acceleration);
	}
}
