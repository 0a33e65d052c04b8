using UnityEngine;

namespace PopulationEngine;

[AddComponentMenu("POPULATION ENGINE/NPC Behavior/NPC Events")]
public class NPCEvents : MonoBehaviour
{
	public PopulationGenerator popGen;

	/// <summary>
	/// Fields from here down appear under this inspector header and are set at runtime by other
	/// scripts.
	/// </summary>
	[Header("Runtime Use by External Scripts")]
	public bool canMove;

	public int initialWaypointIndex;

	public bool focusObjects;

	public bool focusTag;

	public string tagToFocus;

	/// <summary>
	/// Public array, so the inspector can assign it.
	/// </summary>
	public GameObject[] objectsToFocus;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetFocusType(int focusType)
	{
	}
}
