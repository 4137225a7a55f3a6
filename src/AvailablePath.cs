/*
 * Pairs a map path with the location that path leads to.
 */
using UnityEngine;

public struct AvailablePath
{
	public MapPath path;
	public Location destination;

	public AvailablePath(MapPath p, Location d)
	{
		path = p;
		destination = d;
	}
}
