/*
 * Empty MonoBehaviour subclass; WaypointVisualizer derives from it.
 */
using UnityEngine;

namespace PopulationEngine
{
	public class PopulationBase : MonoBehaviour
	{
	}
}
