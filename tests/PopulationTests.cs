/*
 * xUnit tests that build scenes on Engine and check PopulationGenerator and WaypointVisualizer
 * results. Generator makes a 1200 by 1200 ground and a trigger generator with one NPC template,
 * and Route makes a four-waypoint route. Run advances whole one-second frames, so Time.time equals
 * the frames run. Generators created without being kept still add their objects to scene-wide
 * totals.
 */
using PopulationEngine;
using UnityEngine;
using Xunit;
using static PopulationEngine.PopulationGenerator;

public class PopulationTests
{
	public PopulationTests()
	{
		// xUnit makes a new instance per test, so this clears Engine's static lists and Time.time
		// before every test.
		Engine.NewScene();
	}

	private static PopulationGenerator Generator(int total = 3, RuntimeMethod method = RuntimeMethod.Instant)
	{
		new GameObject("Ground") { tag = "Ground" }.AddComponent<Collider>().size = new Vector3(1200f, 1f, 1200f);
		PopulationGenerator generator = new GameObject("Generator").AddComponent<PopulationGenerator>();
		generator.gameObject.AddComponent<Collider>().isTrigger = true;
		generator.objectsToSpawn = new[] { new GameObject("NPC").AddComponent<NPCEvents>().gameObject };
		generator.triggerTags = new[] { "Player" };
		generator.totalToSpawn = total;
		generator.spawnRadius = 500f;
		generator.elevationLevel = 5f;
		generator.spawnWaitTime = 1f;
		generator.useSpawnerParent = generator.runtimeEnabled = true;
		generator.runtimeMethod = method;
		return generator;
	}

	private static WaypointVisualizer Route(float size)
	{
		WaypointVisualizer route = new GameObject("Route").AddComponent<WaypointVisualizer>();
		route.waypointSize = size;
		route.AddSurroundWaypoints();
		return route;
	}

	private static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.Step(1f);
		}
	}

	[Fact]
	public void InstantSpawnsAllOnTheGroundWithinTheRadiusAndResetDestroysThem()
	{
		PopulationGenerator generator = Generator();
		Generator().runtimeEnabled = false;
		Generator().spawnRadius = 0f;
		Run(1);
		Transform copy = generator.transform.GetChild(2);
		// 0.5 is the top face of the ground box, which is centred at y 0 with height 1, as
		// Physics.Raycast reports it.
		Assert.Equal(0.5f, copy.position.y);
		Assert.InRange(Vector3.Distance(copy.position, new Vector3(0f, 0.5f, 0f)), 0f, 500f);
		// Seven counts the three NPC templates, one per Generator call, as well as the copies,
		// which get cloned NPCEvents from Instantiate.
		Assert.Equal(7, Object.FindObjectsOfType<NPCEvents>().Length);
		generator.ResetGenerator();
		Assert.True(copy == null);
		Assert.Equal(0, generator.totalSpawned);
	}

	[Fact]
	public void TimedRunsSpawnPerIntervalPauseRefillDestroyedSlotsAndComeInWaves()
	{
		PopulationGenerator timed = Generator(2, RuntimeMethod.Timed);
		PopulationGenerator forever = Generator(2, RuntimeMethod.Timed);
		PopulationGenerator waves = Generator(4, RuntimeMethod.Timed);
		forever.spawnForever = waves.manageWaves = true;
		waves.maxConcurrentNPC = 2;
		Run(2);
		timed.PauseGenerating();
		Run(1);
		Object.Destroy(forever.transform.GetChild(0).gameObject);
		Object.Destroy(waves.transform.GetChild(0).gameObject);
		Run(2);
		Assert.Equal(new[] { 1, 3, 2 }, new[] { timed.totalSpawned, forever.totalSpawned, waves.totalSpawned });
		timed.ResumeGenerating();
		Object.Destroy(waves.transform.GetChild(1).gameObject);
		Run(3);
		Assert.Equal(new[] { 2, 4 }, new[] { timed.totalSpawned, waves.totalSpawned });
	}

	[Fact]
	public void TriggersChanceAndProximityDecideWhenGenerationStarts()
	{
		PopulationGenerator instant = Generator(3, RuntimeMethod.TriggerInstant);
		PopulationGenerator timed = Generator(3, RuntimeMethod.TriggerTimed);
		PopulationGenerator waiting = Generator();
		waiting.proximityEnabled = true;
		waiting.proximityDistance = 10f;
		Generator().useProbability = true;
		Transform player = new GameObject("Player") { tag = "Player" }.AddComponent<Collider>().transform;
		// At 30 along x, the player's unit box misses the generator's unit trigger at the origin,
		// since overlap needs a gap of at most 1 per axis. The player is also beyond
		// proximityDistance 10.
		player.position = Vector3.right * 30f;
		Run(3);
		Assert.Equal(0, instant.totalSpawned + waiting.totalSpawned);
		// Now overlapping, the next Step sends OnTriggerEnter and the one after sends
		// OnTriggerStay. Moving away then brings OnTriggerExit on the following Step.
		player.position = new Vector3(0f, 0f, 0f);
		Run(2);
		player.position = Vector3.right * 100f;
		Run(3);
		Assert.Equal(new[] { 3, 1, 3, 11 }, new[] { instant.totalSpawned, timed.totalSpawned, waiting.totalSpawned, Object.FindObjectsOfType<NPCEvents>().Length });
	}

	[Fact]
	public void CopiesGoWhereFormationWaypointsHeightAndAwarenessSay()
	{
		PopulationGenerator aware = Generator();
		aware.awarenessEnabled = true;
		aware.spawnOnTags = new[] { "Grass" };
		Run(1);
		Assert.Equal(0, aware.totalSpawned);
		aware.spawnOnTags = new[] { "Ground" };
		aware.ResetAndRegenerate();
		Assert.Equal(3, aware.totalSpawned);
		PopulationGenerator row = Generator();
		row.formationType = FormationType.SpawnOnX;
		PopulationGenerator around = Generator(2);
		around.areaType = AreaType.SpawnAtWaypoints;
		around.spawnRadius = 0f;
		around.waypointGroup = Route(20f).transform;
		Run(1);
		Assert.Equal("(-166.7, 0.5, 0.0)", row.transform.GetChild(1).position.ToString());
		// Route(20) puts its second waypoint at (20,0,0), and the copy is expected there at the
		// ground's top, y 0.5.
		Assert.Equal("(20.0, 0.5, 0.0)", around.transform.GetChild(1).position.ToString());
		for (HeightMode mode = HeightMode.UseSpawnerHeight; mode <= HeightMode.UseCustomHeight; mode++)
		{
			PopulationGenerator generator = Generator(1);
			generator.transform.position = Vector3.up;
			generator.yPosition = mode;
			generator.customHeight = 7f;
			Run(1);
			// Bounds: UseSpawnerHeight must give exactly 1, the spawner's y, and UseCustomHeight
			// exactly 7. Any mode between them must give a value from 1 to 7.
			Assert.InRange(generator.transform.GetChild(0).position.y, mode == HeightMode.UseCustomHeight ? 7f : 1f, mode == HeightMode.UseSpawnerHeight ? 1f : 7f);
		}
		aware.ResetAndRegenerate();
		Assert.Equal(0, aware.totalSpawned);
	}

	[Fact]
	public void VisualizerBuildsARouteAndTheSceneViewDrawsItWithTheSpawnRadius()
	{
		WaypointVisualizer route = Route(2f);
		route.zoomWaypoints = route.showWaypointNodes = route.showRouteInEditor = true;
		Generator();
		Run(1);
		// Each tuple is Draw_As_Loop, hideAllInEditor and the record count. The loop and non-loop
		// counts differ by one line, the segment from the last waypoint back to the first.
		foreach ((bool loop, bool hide, int drawn) in new[] { (true, false, 13), (false, false, 12), (false, true, 5) })
		{
			route.Draw_As_Loop = loop;
			route.hideAllInEditor = hide;
			Engine.DrawGizmos();
			Assert.Equal(drawn, Gizmos.Drawn.Count);
		}
		// DrawGizmos clears the list on each pass, so these records come from the last, hidden
		// pass, in which the route itself drew nothing.
		Assert.Equal("sphere (0.0, 0.0, 2.0) 4, wire sphere (0.0, 0.0, 0.0) 500", $"{Gizmos.Drawn[0]}, {Gizmos.Drawn[4]}");
		route.AddStraightWaypoints();
		Assert.Equal("(-4.0, 0.0, 2.0)", route.transform.GetChild(4).position.ToString());
	}

	[Fact]
	public void RouteCallsFollowTheRouteTypeAndSpawnedNpcsWalkItFacingTheirFocus()
	{
		WaypointVisualizer route = Route(2f);
		new GameObject("Player") { tag = "Player" }.transform.position = Vector3.right * 10f;
		PopulationGenerator loop = Generator(1);
		PopulationGenerator once = Generator(1);
		foreach (PopulationGenerator generator in new[] { loop, once })
		{
			generator.spawnRadius = 0f;
			generator.yPosition = HeightMode.UseSpawnerHeight;
			generator.waypointGroup = route.transform;
			generator.focusTag = "Player";
		}
		loop.focusType = FocusType.FocusOnTags;
		once.routeType = RouteType.GoThruRouteOnce;
		// Route(2) has indices 0 to 3. The loop generator is expected to wrap (3 to 0, 0 to 3, -5
		// to 3), and the once-through one to stop at the ends (7 clamps to 3).
		Assert.Equal(new[] { 0, 3, 3, 3, 0, 3 }, new[] { loop.GetNextWaypointIndex(3), loop.GetPreviousWaypointIndex(0), loop.GetLoopedWaypointIndex(-5), once.GetNextWaypointIndex(3), once.GetPreviousWaypointIndex(0), once.GetClampedWaypointIndex(7) });
		Assert.True(loop.IsValidWaypointIndex(3) && loop.HasNextWaypoint(3) && loop.HasPreviousWaypoint(0) && !loop.DoesRouteEnd(3) && once.DoesRouteEnd(3) && once.IsRouteComplete(3));
		Assert.False(once.HasNextWaypoint(3) || once.HasPreviousWaypoint(0) || once.IsValidWaypointIndex(4));
		Run(4);
		Transform walker = loop.transform.GetChild(0);
		// (2,0,0) is the route's second waypoint, and (1,0,0) is the unit direction from it to the
		// player at (10,0,0), since LookAt normalizes the offset.
		Assert.Equal("(2.0, 0.0, 0.0) (1.0, 0.0, 0.0)", $"{walker.position} {walker.forward}");
		Run(6);
		Transform stopped = once.transform.GetChild(0);
		// (-2,0,0) is the last waypoint, and (0,0,1) is Transform's default forward, so this copy
		// is expected never to have been turned.
		Assert.Equal("(-2.0, 0.0, 0.0) (0.0, 0.0, 1.0)", $"{stopped.position} {stopped.forward}");
	}
}
