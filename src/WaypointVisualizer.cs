/*
 * Keeps a route as this object's child transforms, one per waypoint, in route order. The Add
 * methods create a Waypoint child at the last waypoint's position, or at this object's own
 * position when there are none, and then move it. Each addition and Start push color and size to
 * all children, and OnDrawGizmos draws them.
 */
using UnityEngine;

namespace PopulationEngine;

/// <summary>
/// This places the component under the POPULATION ENGINE group in the editor's Add Component menu.
/// </summary>
[AddComponentMenu("POPULATION ENGINE/Waypoint Visualizer")]
public class WaypointVisualizer : PopulationBase
{
	public bool showWaypointNodes;

	public bool showRouteInEditor;

	public bool Draw_As_Loop;

	/// <summary>
	/// Unity clamps this to 0–10 only in the Inspector slider; values assigned from script are not
	/// clamped.
	/// </summary>
	[Range(0f, 10f)]
	public float waypointSize;

	public Color color;

	public bool hideAllInEditor;

	public bool zoomWaypoints;

	private int currentIndex;

	private void OnDrawGizmos()
	{
		if (hideAllInEditor)
		{
			return;
		}
		Gizmos.color = color;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (showWaypointNodes)
			{
				Gizmos.DrawSphere(transform.GetChild(i).position, waypointSize);
			}
			// (i + 1) % childCount links the last waypoint back to the first. Without Draw_As_Loop
			// that last segment is skipped, so four waypoints give three lines instead of four.
			if (showRouteInEditor && (Draw_As_Loop || i < transform.childCount - 1))
			{
				Gizmos.DrawLine(transform.GetChild(i).position, transform.GetChild((i + 1) % transform.childCount).position);
			}
		}
	}

	public void AddStraightWaypoints()
	{
		int count = transform.childCount;
		// Repeats the last segment: if the last two are at (0,0,-2) and (-2,0,0), the step is
		// (-2,0,2) and the new waypoint lands at (-4,0,2). With fewer than two waypoints it steps
		// waypointSize forward.
		Vector3 step = count > 1 ? transform.GetChild(count - 1).position - transform.GetChild(count - 2).position : Vector3.forward * waypointSize;
		AddWaypoint();
		transform.GetChild(count).position += step;
	}

	public void UpdateWaypointSettings()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Waypoint waypoint = transform.GetChild(i).GetComponent<Waypoint>();
			waypoint.color = color;
			waypoint.waypointSize = zoomWaypoints ? waypointSize * 2f : waypointSize;
		}
	}

	public void AddWaypoint()
	{
		GameObject waypoint = new GameObject("Waypoint " + currentIndex++);
		waypoint.AddComponent<Waypoint>();
		// The position is set before SetParent, so childCount still excludes the new object and
		// names the previous last waypoint.
		waypoint.transform.position = transform.childCount > 0 ? transform.GetChild(transform.childCount - 1).position : transform.position;
		waypoint.transform.SetParent(transform);
		UpdateWaypointSettings();
	}

	private void Start()
	{
		UpdateWaypointSettings();
	}

	public void AddSurroundWaypoints()
	{
		foreach (Vector3 direction in new[] { Vector3.forward, Vector3.right, Vector3.forward * -1f, Vector3.right * -1f })
		{
			AddWaypoint();
			transform.GetChild(transform.childCount - 1).position = transform.position + direction * waypointSize;
		}
	}
}
