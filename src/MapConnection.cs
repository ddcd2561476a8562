/*
 * Pairs two map points with an arrow GameObject; with no modifier it is internal.
 */
using UnityEngine;

struct MapConnection
{
	public GameObject arrow;
	public MapPoint pointA;
	public MapPoint pointB;
}
