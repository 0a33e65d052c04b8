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
		new GameObject("Ground") { tag = "Ground" }.AddComponent<Collider>().size = new Vector3(120f, 1f, 120f);
		GameObject npc = new GameObject("NPC");
		npc.AddComponent<NPCEvents>();
		PopulationGenerator generator = new GameObject("Generator").AddComponent<PopulationGenerator>();
		generator.objectsToSpawn = new[] { npc };
		generator.totalToSpawn = total;
		generator.spawnRadius = 50f;
		generator.elevationLevel = 5f;
		generator.spawnWaitTime = 1f;
		generator.useSpawnerParent = generator.runtimeEnabled = true;
		generator.runtimeMethod = method;
		return generator;
	}

	private static void Run(int frames, float deltaTime = 1f)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.Step(deltaTime);
		}
	}

	[Fact]
	public void InstantSpawnsAllOnTheGroundWithinTheRadiusAndResetDestroysThem()
	{
		PopulationGenerator generator = Generator(PopulationGenerator.RuntimeMethod.Instant);
		Generator(PopulationGenerator.RuntimeMethod.Instant).runtimeEnabled = false;
		Run(1);
		Transform copy = generator.transform.GetChild(2);
		Assert.Equal(0.5f, copy.position.y);
		Assert.InRange(Vector3.Distance(copy.position, new Vector3(0f, 0.5f, 0f)), 0f, 50f);
		Assert.Equal(5, Object.FindObjectsOfType<NPCEvents>().Length);
		generator.ResetGenerator();
		Assert.True(copy == null);
		Assert.Equal(0, generator.totalSpawned);
	}

	[Fact]
	public void TimedSpawnsOnePerIntervalUntilTheTotalAndPauseHoldsIt()
	{
		PopulationGenerator generator = Generator(PopulationGenerator.RuntimeMethod.Timed, 2);
		Run(2);
		Assert.Equal(1, generator.totalSpawned);
		generator.PauseGenerating();
		Run(2);
		Assert.Equal(1, generator.totalSpawned);
		generator.ResumeGenerating();
		Run(4);
		Assert.Equal(2, generator.totalSpawned);
	}

	[Fact]
	public void SpawnForeverRefillsDestroyedSlotsAndAWaveComesWhenTheLastIsGone()
	{
		PopulationGenerator forever = Generator(PopulationGenerator.RuntimeMethod.Timed, 2);
		PopulationGenerator waves = Generator(PopulationGenerator.RuntimeMethod.Timed, 4);
		forever.spawnForever = waves.manageWaves = true;
		waves.maxConcurrentNPC = 2;
		Run(3);
		Object.Destroy(forever.transform.GetChild(0).gameObject);
		Object.Destroy(waves.transform.GetChild(0).gameObject);
		Run(2);
		Assert.Equal(3, forever.totalSpawned);
		Assert.Equal(2, waves.totalSpawned);
		Object.Destroy(waves.transform.GetChild(1).gameObject);
		Run(1);
		Assert.Equal(4, waves.totalSpawned);
	}

	[Fact]
	public void TaggedColliderEnteringStartsATriggerGeneratorAndLeavingPausesATimedOne()
	{
		PopulationGenerator instant = Generator(PopulationGenerator.RuntimeMethod.TriggerInstant);
		PopulationGenerator timed = Generator(PopulationGenerator.RuntimeMethod.TriggerTimed);
		foreach (PopulationGenerator generator in new[] { instant, timed })
		{
			generator.triggerTags = new[] { "Player" };
			generator.gameObject.AddComponent<Collider>().isTrigger = true;
		}
		new GameObject("Stranger").AddComponent<Collider>();
		Run(1);
		Assert.Equal(0, instant.totalSpawned);
		GameObject player = new GameObject("Player") { tag = "Player" };
		player.AddComponent<Collider>();
		Run(2);
		Assert.Equal(3, instant.totalSpawned);
		player.transform.position = new Vector3(100f, 0f, 0f);
		Run(3);
		Assert.Equal(1, timed.totalSpawned);
	}

	[Fact]
	public void ChanceZeroNeverStartsAndProximityWaitsForThePlayer()
	{
		Generator(PopulationGenerator.RuntimeMethod.Instant).useProbability = true;
		PopulationGenerator waiting = Generator(PopulationGenerator.RuntimeMethod.Instant);
		waiting.proximityEnabled = true;
		waiting.proximityDistance = 10f;
		GameObject player = new GameObject("Player") { tag = "Player" };
		player.transform.position = new Vector3(30f, 0f, 0f);
		Run(3);
		Assert.Equal(2, Object.FindObjectsOfType<NPCEvents>().Length);
		player.transform.position = new Vector3(5f, 0f, 0f);
		Run(1);
		Assert.Equal(5, Object.FindObjectsOfType<NPCEvents>().Length);
	}

	[Fact]
	public void FormationWaypointAreaAndHeightModesPlaceTheCopies()
	{
		PopulationGenerator row = Generator(PopulationGenerator.RuntimeMethod.Instant);
		row.formationType = PopulationGenerator.FormationType.SpawnOnX;
		PopulationGenerator around = Generator(PopulationGenerator.RuntimeMethod.Instant, 2);
		around.areaType = PopulationGenerator.AreaType.SpawnAtWaypoints;
		around.spawnRadius = 2f;
		around.waypointGroup = new GameObject("Route").transform;
		foreach (float x in new[] { 20f, -20f })
		{
			Transform waypoint = new GameObject("Waypoint").transform;
			waypoint.position = new Vector3(x, 0f, 0f);
			waypoint.SetParent(around.waypointGroup);
		}
		Run(1);
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(0f, row.transform.GetChild(i).position.z);
			Assert.Equal(-50f + 100f * i / 3f, row.transform.GetChild(i).position.x, 3);
		}
		for (int i = 0; i < 2; i++)
		{
			Assert.InRange(Vector3.Distance(around.transform.GetChild(i).position, around.waypointGroup.GetChild(i).position), 0f, 2.1f);
		}
		foreach (PopulationGenerator.HeightMode mode in new[] { PopulationGenerator.HeightMode.UseSpawnerHeight, PopulationGenerator.HeightMode.UseRandomHeight, PopulationGenerator.HeightMode.UseCustomHeight })
		{
			PopulationGenerator generator = Generator(PopulationGenerator.RuntimeMethod.Instant, 1);
			generator.transform.position = new Vector3(0f, 3f, 0f);
			generator.yPosition = mode;
			generator.customHeight = 7f;
			Run(1);
			Assert.InRange(generator.transform.GetChild(0).position.y, mode == PopulationGenerator.HeightMode.UseCustomHeight ? 7f : 3f, mode == PopulationGenerator.HeightMode.UseSpawnerHeight ? 3f : 7f);
		}
	}

	[Fact]
	public void AwarenessSpawnsOnlyOverASpawnTagAndOutsideOtherActiveGenerators()
	{
		PopulationGenerator aware = Generator(PopulationGenerator.RuntimeMethod.Instant);
		aware.awarenessEnabled = true;
		aware.spawnOnTags = new[] { "Grass" };
		Run(1);
		Assert.Equal(0, aware.totalSpawned);
		aware.spawnOnTags = new[] { "Ground" };
		aware.ResetAndRegenerate();
		Assert.Equal(3, aware.totalSpawned);
		Generator(PopulationGenerator.RuntimeMethod.Custom);
		aware.ResetAndRegenerate();
		Assert.Equal(0, aware.totalSpawned);
	}
}
