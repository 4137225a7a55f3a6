// Stand-in for iTween: placing an object at a share of a path of points.
using UnityEngine;

public static class iTween
{
	// Nothing to prepare ahead of the first path placement in this stand-in.
	public static void Init(GameObject target) { }

	public static void PutOnPath(GameObject target, Vector3[] path, float percent) { PutOnPath(target.transform, path, percent); }

	public static void PutOnPath(Transform target, Vector3[] path, float percent)
	{
		if (path == null || path.Length == 0) return;
		target.position = PointOnPath(path, percent);
	}

	// Each segment of the polyline takes an equal share of 0..1.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		int n = path.Length - 1;
		if (n <= 0) return path[0];
		float p = Mathf.Clamp01(percent) * n;
		int seg = Mathf.Min((int)p, n - 1);
		return Vector3.LerpUnclamped(path[seg], path[seg + 1], p - seg);
	}
}
