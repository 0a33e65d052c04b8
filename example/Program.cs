// Plays Unity's part for a small level.
using System;
using PopulationEngine;
using UnityEngine;

// Centred at the origin with height 1, the ground's top face is at y 0.5, which is where
// Physics.Raycast reports downward hits on it.
new GameObject("Ground") { tag = "Ground" }.AddComponent<Collider>().size = new Vector3(40f, 1f, 40f);
WaypointVisualizer route = new GameObject("Route").AddComponent<WaypointVisualizer>();
route.waypointSize = 4f;
route.showRouteInEditor = true;
// waypointSize must be set first: with 4 and the route at the origin, the four waypoints land at
// (0,0,4), (4,0,0), (0,0,-4) and (-4,0,0).
route.AddSurroundWaypoints();
GameObject player = new GameObject("Player") { tag = "Player" };
player.AddComponent<Collider>();
PopulationGenerator generator = new GameObject("Generator").AddComponent<PopulationGenerator>();
generator.gameObject.AddComponent<Collider>().isTrigger = true;
generator.objectsToSpawn = new[] { new GameObject("NPC").AddComponent<NPCEvents>().gameObject };
generator.totalToSpawn = 3;
generator.spawnRadius = generator.elevationLevel = 3f;
generator.useSpawnerParent = generator.runtimeEnabled = true;
generator.runtimeMethod = PopulationGenerator.RuntimeMethod.TriggerInstant;
generator.triggerTags = new[] { "Player" };
generator.waypointGroup = route.transform;
generator.focusType = PopulationGenerator.FocusType.FocusOnTags;
generator.focusTag = "Player";
for (int frame = 0; frame < 50; frame++)
{
	// z starts at -10 and rises 0.5 per frame. The player's unit box overlaps the generator's unit
	// trigger at the origin only while z is within 1, which is frames 18 to 22.
	player.transform.position = new Vector3(0f, 0f, frame * 0.5f - 10f);
	Engine.Step(0.1f);
}
Console.WriteLine($"{generator.totalSpawned} spawned");
for (int i = 0; i < generator.transform.childCount; i++)
{
	Transform copy = generator.transform.GetChild(i);
	Console.WriteLine($"NPC at {copy.position} facing {copy.forward}");
}
Engine.DrawGizmos();
Gizmos.Drawn.ForEach(Console.WriteLine);
