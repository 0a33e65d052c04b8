using System;
using PopulationEngine;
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
	}

	public void AddStraightWaypoints()
	{
	}

	public void UpdateWaypointSettings()
	{
	}

	public void AddWaypoint()
	{
	}

	private void Start()
	{
	}

	public void AddSurroundWaypoints()
	{
	}
}
