/*
 * Draws each waypoint in the editor as a solid sphere, using the colour and radius set in the
 * Inspector.
 */
using UnityEngine;

namespace PopulationEngine
{
    public class Waypoint : PopulationBase
    {
        public Color color;

        [Range(0f, 10f)]
        public float waypointSize;

        private void OnDrawGizmos()
        {
            Gizmos.color = color;
            // The sphere is centred on this object, and waypointSize is its radius in world units.
            Gizmos.DrawSphere(transform.position, waypointSize);
        }
    }
}
