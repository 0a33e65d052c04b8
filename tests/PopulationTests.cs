using PopulationEngine;
using UnityEngine;
using Xunit;
using static PopulationEngine.PopulationGenerator;

public class PopulationTests
{
	public PopulationTests()
	{
		Engine.NewScene();
	}

	private static PopulationGenerator Generator(int total = 3, RuntimeMethod method = RuntimeMethod.Instant)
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
		PopulationGenerator generator = Generator();
		Generator().runtimeEnabled = false;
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
		PopulationGenerator generator = Generator(2, RuntimeMethod.Timed);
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
		PopulationGenerator forever = Generator(2, RuntimeMethod.Timed);
		PopulationGenerator waves = Generator(4, RuntimeMethod.Timed);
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
		PopulationGenerator instant = Generator(3, RuntimeMethod.TriggerInstant);
		PopulationGenerator timed = Generator(3, RuntimeMethod.TriggerTimed);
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
		Generator().useProbability = true;
		PopulationGenerator waiting = Generator();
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
		PopulationGenerator row = Generator();
		row.formationType = FormationType.SpawnOnX;
		PopulationGenerator around = Generator(2);
		around.areaType = AreaType.SpawnAtWaypoints;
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
		foreach (PopulationGenerator.HeightMode mode in new[] { HeightMode.UseSpawnerHeight, HeightMode.UseRandomHeight, HeightMode.UseCustomHeight })
		{
			PopulationGenerator generator = Generator(1);
			generator.transform.position = new Vector3(0f, 3f, 0f);
			generator.yPosition = mode;
			generator.customHeight = 7f;
			Run(1);
			Assert.InRange(generator.transform.GetChild(0).position.y, mode == HeightMode.UseCustomHeight ? 7f : 3f, mode == HeightMode.UseSpawnerHeight ? 3f : 7f);
		}
	}

	[Fact]
	public void AwarenessSpawnsOnlyOverASpawnTagAndOutsideOtherActiveGenerators()
	{
		PopulationGenerator aware = Generator();
		aware.awarenessEnabled = true;
		aware.spawnOnTags = new[] { "Grass" };
		Run(1);
		Assert.Equal(0, aware.totalSpawned);
		aware.spawnOnTags = new[] { "Ground" };
		aware.ResetAndRegenerate();
		Assert.Equal(3, aware.totalSpawned);
		Generator(3, RuntimeMethod.Custom);
		aware.ResetAndRegenerate();
		Assert.Equal(0, aware.totalSpawned);
	}

	[Fact]
	public void VisualizerBuildsARouteAndTheSceneViewDrawsItWithTheSpawnRadius()
	{
		WaypointVisualizer route = new GameObject("Route").AddComponent<WaypointVisualizer>();
		route.waypointSize = 2f;
		route.zoomWaypoints = route.showWaypointNodes = route.showRouteInEditor = true;
		route.AddSurroundWaypoints();
		new GameObject("Generator").AddComponent<PopulationGenerator>().spawnRadius = 7f;
		foreach ((bool loop, bool hide, int drawn) in new[] { (true, false, 13), (false, false, 12), (false, true, 5) })
		{
			route.Draw_As_Loop = loop;
			route.hideAllInEditor = hide;
			Engine.DrawGizmos();
			Assert.Equal(drawn, Gizmos.Drawn.Count);
		}
		Assert.Equal(new[] { "sphere (0.0, 0.0, 2.0) 4", "sphere (2.0, 0.0, 0.0) 4", "sphere (0.0, 0.0, -2.0) 4", "sphere (-2.0, 0.0, 0.0) 4", "wire sphere (0.0, 0.0, 0.0) 7" }, Gizmos.Drawn);
		route.AddStraightWaypoints();
		Assert.Equal("(-4.0, 0.0, 2.0)", route.transform.GetChild(4).position.ToString());
	}
}
