// Plays Unity's part: a level, five seconds of frames, then what the scripts did.
using System;
using PopulationEngine;
using UnityEngine;

GameObject ground = new GameObject("Ground") { tag = "Ground" };
ground.AddComponent<Collider>().size = new Vector3(40f, 1f, 40f);
ground.transform.position = new Vector3(0f, -0.5f, 0f);
WaypointVisualizer route = new GameObject("Route").AddComponent<WaypointVisualizer>();
route.waypointSize = 4f;
route.showRouteInEditor = route.Draw_As_Loop = true;
route.AddSurroundWaypoints();
NPCEvents npc = new GameObject("NPC").AddComponent<NPCEvents>();
GameObject player = new GameObject("Player") { tag = "Player" };
player.AddComponent<Collider>();
player.transform.position = new Vector3(0f, 0f, -10f);
PopulationGenerator generator = new GameObject("Generator").AddComponent<PopulationGenerator>();
Collider zone = generator.gameObject.AddComponent<Collider>();
zone.isTrigger = true;
zone.size = new Vector3(6f, 2f, 6f);
generator.objectsToSpawn = new[] { npc.gameObject };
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
	player.transform.position += Vector3.forward * 0.2f;
	Engine.Step(0.1f);
}
Console.WriteLine($"{generator.totalSpawned} spawned");
for (int i = 0; i < generator.transform.childCount; i++)
{
	Transform copy = generator.transform.GetChild(i);
	Console.WriteLine($"{copy.gameObject.name} at {copy.position} facing {copy.forward}");
}
Engine.DrawGizmos();
Console.WriteLine(string.Join(Environment.NewLine, Gizmos.Drawn));
