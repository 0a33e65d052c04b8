/*
 * Moves an NPC along waypoints supplied by a PopulationGenerator while canMove is set, then turns
 * it to face the nearest focus target each frame. Targets come from a tag search or a fixed array.
 */
using UnityEngine;

namespace PopulationEngine;

[AddComponentMenu("POPULATION ENGINE/NPC Behavior/NPC Events")]
public class NPCEvents : MonoBehaviour
{
	public PopulationGenerator popGen;

	[Header("Runtime Use by External Scripts")]
	public bool canMove;

	public int initialWaypointIndex;

	public bool focusObjects;

	public bool focusTag;

	public string tagToFocus;

	public GameObject[] objectsToFocus;

	public float moveSpeed = 2f;

	private int currentWaypointIndex;

	private void Start()
	{
		currentWaypointIndex = initialWaypointIndex;
	}

	private void Update()
	{
		if (canMove && popGen != null)
		{
			Vector3 target = popGen.GetWaypointPosition(currentWaypointIndex);
			transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * Time.deltaTime);
			// An exact zero is reachable because MoveTowards lands on the target once one frame's
			// step covers the remaining distance.
			if (Vector3.Distance(transform.position, target) == 0f)
			{
				// canMove is read before the index advances, so the NPC stops at a waypoint with
				// no successor.
				canMove = popGen.HasNextWaypoint(currentWaypointIndex);
				currentWaypointIndex = popGen.GetNextWaypointIndex(currentWaypointIndex);
			}
		}
		if (!focusTag && !focusObjects)
		{
			return;
		}
		GameObject nearest = null;
		// When both flags are set, the tag search wins.
		foreach (GameObject target in focusTag ? GameObject.FindGameObjectsWithTag(tagToFocus) : objectsToFocus)
		{
			if (nearest == null || Vector3.Distance(target.transform.position, transform.position) < Vector3.Distance(nearest.transform.position, transform.position))
			{
				nearest = target;
			}
		}
		if (nearest != null)
		{
			transform.LookAt(nearest.transform);
		}
	}

	public void SetFocusType(int focusType)
	{
		// Setting one flag clears the other, and a value matching neither mode clears both.
		focusTag = focusType == (int)PopulationGenerator.FocusType.FocusOnTags;
		focusObjects = focusType == (int)PopulationGenerator.FocusType.FocusOnObjects;
	}
}
