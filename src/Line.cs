using UnityEngine;

/// <summary>
/// An edge between two points. Two lines are equal when they join the same two points, in either
/// order, so a shared triangle edge is drawn once.
/// </summary>
public struct Line
{
	public Vector3 PointA;
	public Vector3 PointB;

	public Line(Vector3 a, Vector3 b)
	{
		PointA = a;
		PointB = b;
	}

	public static bool operator ==(Line l1, Line l2)
	{
		return (l1.PointA == l2.PointA && l1.PointB == l2.PointB) || (l1.PointA == l2.PointB && l1.PointB == l2.PointA);
	}

	public static bool operator !=(Line l1, Line l2)
	{
		return !(l1 == l2);
	}

	public override bool Equals(object obj)
	{
		return obj is Line && this == (Line)obj;
	}

	public override int GetHashCode()
	{
		return PointA.GetHashCode() ^ PointB.GetHashCode();
	}
}
