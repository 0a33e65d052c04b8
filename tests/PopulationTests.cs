using PopulationEngine;
using UnityEngine;
using Xunit;

public class PopulationTests
{
	public PopulationTests()
	{
		Engine.NewScene();
	}

	private static PopulationGenerator Generator(PopulationGenerator.RuntimeMethod method, int total = 3)
	{
		new GameObject("Ground") { tag = "Ground" }.AddComponent<Collider>().size = new Vector3(40f, 1f, 40f);
		GameObject npc = new GameObject("NPC");
		npc.AddComponent<NPCEvents>();
		PopulationGenerator generator = new GameObject("Generator").AddComponent<PopulationGenerator>();
		generator.objectsToSpawn = new[] { npc };
		generator.totalToSpawn = total;
		generator.spawnRadius = 5f;
		generator.elevationLevel = 5f;
		generator.runtimeEnabled = true;
		generator.runtimeMethod = method;
		return generator;
	}

	[Fact]
	public void InstantSpawnsAllOnTheGroundWithinTheRadiusOnTheFirstFrame()
	{
		PopulationGenerator generator = Generator(PopulationGenerator.RuntimeMethod.Instant);
		generator.useSpawnerParent = true;
		PopulationGenerator off = Generator(PopulationGenerator.RuntimeMethod.Instant);
		off.runtimeEnabled = false;
		Engine.Step(0.1f);
		Assert.Equal(3, generator.transform.childCount);
		for (int i = 0; i < 3; i++)
		{
			Vector3 position = generator.transform.GetChild(i).position;
			Assert.Equal(0.5f, position.y);
			Assert.InRange(Vector3.Distance(position, new Vector3(0f, 0.5f, 0f)), 0f, 5f);
		}
		Assert.Equal(0, off.totalSpawned);
	}
}
