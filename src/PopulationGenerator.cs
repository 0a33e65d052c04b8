/*
 * Spawns copies of prefabs into a fixed pool of slots, either around the generator or along a
 * waypoint route, and answers route queries (next, previous or random waypoint) for the spawned
 * objects, which receive a reference back to it. Start sizes the pool and, if runtime is enabled,
 * starts generation after an optional probability roll and a player-proximity poll that retries
 * every second. Generation then spawns everything at once, or runs on a repeating Invoke timer,
 * optionally in waves. Trigger callbacks start, pause or force spawns when colliders with matching
 * tags enter, stay or leave. spawnedObjects and spawnSlotsUsed are parallel arrays, and
 * CountDestroyedSpawns frees the slots whose objects have since been destroyed.
 */
using UnityEngine;

namespace PopulationEngine
{
	[AddComponentMenu("POPULATION ENGINE/Population Generator")]
	public class PopulationGenerator : PopulationBase
	{
		/// <summary>
		/// Draws the spawn radius around the generator's own transform; in SpawnAtWaypoints mode
		/// the real spawn centre is a waypoint, so the sphere does not show it.
		/// </summary>
		private void OnDrawGizmos()
		{
			Gizmos.color = radialColor;
			Gizmos.DrawWireSphere(transform.position, spawnRadius);
		}

		/// <summary>
		/// The argument is passed on but ignored; any child of waypointGroup can come back,
		/// including the current one.
		/// </summary>
		public Transform GetRandomWaypoint(int index)
		{
			return GetWaypointAt(GetRandomWaypointIndex(index));
		}

		/// <summary>
		/// Slot i is occupied exactly when spawnSlotsUsed[i] is true. Replacing the arrays drops
		/// references without destroying objects, which is why ClearSpawnedObjects destroys first.
		/// With totalToSpawn at 0 the arrays are empty, so SpawnObject never finds a slot, even
		/// with spawnForever.
		/// </summary>
		private void InitializeSpawnPool()
		{
			spawnedObjects = new GameObject[totalToSpawn];
			spawnSlotsUsed = new bool[totalToSpawn];
		}

		private void ClearSpawnedObjects()
		{
			DestroySpawnedObjects();
			InitializeSpawnPool();
		}

		public Vector3 GetNextWaypointPosition(int waypointIndex)
		{
			return GetWaypointPosition(GetNextWaypointIndex(waypointIndex));
		}

		private bool HasObjectWithTag(string tag)
		{
			return GameObject.FindWithTag(tag) != null;
		}

		public int GetPreviousWaypointIndex(int waypointIndex)
		{
			// A loop route wraps (with 5 waypoints, index 0 gives 4); the other route types clamp
			// (index 0 gives 0). GoRandomWaypoint is clamped here, not randomised.
			return routeType == RouteType.GoThruRouteLoop ? GetWrappedPreviousIndex(waypointIndex) : GetClampedWaypointIndex(waypointIndex - 1);
		}

		/// <summary>
		/// Cancels both the spawn timer and any pending proximity poll. PauseGenerating cancels
		/// only the timer, and ResumeGenerating restarts through the proximity check.
		/// </summary>
		public void StopGenerating()
		{
			PauseGenerating();
			DisableProximity();
		}

		public void PauseGenerating()
		{
			StopScheduledSpawns();
		}

		private Vector3 GetSpawnPosition()
		{
			return formationType switch
			{
				FormationType.SpawnOnX => GetFormationPositionX(),
				FormationType.SpawnOnZ => GetFormationPositionZ(),
				_ => GetRandomPointInRadius()
			};
		}

		private Vector3 GetRandomPointInRadius()
		{
			return GetGeneratorPosition() + GetRandomOffset();
		}

		public bool IsLastWaypoint(int waypointIndex)
		{
			return waypointIndex == waypointGroup.childCount - 1;
		}

		public Vector3 GetPreviousWaypointPosition(int waypointIndex)
		{
			return GetWaypointPosition(GetPreviousWaypointIndex(waypointIndex));
		}

		/// <summary>
		/// Makes maxConcurrentNPC attempts. Any attempt can return without spawning (no free slot,
		/// limit reached, blocked position), so a wave may come out smaller; currentWave still
		/// advances.
		/// </summary>
		private void SpawnWave()
		{
			for (int i = 0; i < maxConcurrentNPC; i++)
			{
				SpawnObject();
			}
			currentWave++;
		}

		/// <summary>
		/// Evenly spaces spawns along X across [-spawnRadius, spawnRadius). With radius 5 and
		/// totalToSpawn 4, spawnIndex 0..3 gives -5, -2.5, 0 and 2.5, so the line never reaches +5.
		/// The product is float, so the division is not an integer division.
		/// </summary>
		private Vector3 GetFormationPositionX()
		{
			return GetGeneratorPosition() + Vector3.right * (spawnRadius * 2f * (spawnIndex % totalToSpawn) / totalToSpawn - spawnRadius);
		}

		public void ResumeGenerating()
		{
			ContinueGeneration();
		}

		/// <summary>
		/// Allows ten attempts per slot, because SpawnObject can reject a position without using a
		/// slot. It stops early once no slot is free, so totalToSpawn 3 means at most 30 attempts.
		/// </summary>
		private void SpawnAll()
		{
			for (int tries = 0; tries < totalToSpawn * 10 && System.Array.IndexOf(spawnSlotsUsed, false) >= 0; tries++)
			{
				SpawnObject();
			}
		}

		/// <summary>
		/// Uniform over all children regardless of the argument.
		/// </summary>
		public int GetRandomWaypointIndex(int waypointIndex)
		{
			return Random.Range(0, waypointGroup.childCount);
		}

		public bool IsFirstWaypoint(int waypointIndex)
		{
			return waypointIndex == 0;
		}

		private void OnTriggerEnter(Collider other)
		{
			HandleTriggerEntered(other);
		}

		private void OnTriggerStay(Collider other)
		{
			HandleTriggerStay(other);
		}

		private void OnTriggerExit(Collider other)
		{
			HandleTriggerExit(other);
		}

		private void HandleTimedTrigger(Collider other)
		{
			StartGeneratingTriggerTimed();
		}

		private bool IsPositionBlocked(Vector3 position)
		{
			return IsOverlappingSpawn(position);
		}

		/// <summary>
		/// Checks the guards first: a free slot must exist, prefabs must be set, and without
		/// spawnForever the lifetime total must not be reached. Even with spawnForever, the slot
		/// count still caps how many objects exist at once.
		/// </summary>
		private void SpawnObject()
		{
			int slot = System.Array.IndexOf(spawnSlotsUsed, false);
			if (slot < 0 || objectsToSpawn.Length == 0 || (!spawnForever && totalSpawned >= totalToSpawn))
			{
				return;
			}
			Vector3 position = GetSpawnPosition();
			// A rejected position leaves spawnIndex unchanged, so in a formation the next attempt
			// tries the same point again.
			if (!IsPositionFree(position))
			{
				return;
			}
			// Picks a random prefab. The object is parented to the generator only if
			// useSpawnerParent is set.
			spawnedObject = Instantiate(objectsToSpawn[Random.Range(0, objectsToSpawn.Length)], position, Quaternion.identity, useSpawnerParent ? transform : null);
			spawnedObjects[slot] = spawnedObject;
			spawnSlotsUsed[slot] = true;
			totalSpawned++;
			// Runs before spawnIndex advances, so AssignRoute sees the same index that chose the
			// waypoint spawn position.
			PlaceSpawnedObject();
			spawnIndex++;
		}

		/// <summary>
		/// Destroys every spawn and cancels both timers but does not start again; RestartGenerator
		/// and ResetAndRegenerate do that.
		/// </summary>
		public void ResetGenerator()
		{
			CancelGeneration();
			ResetCounters();
		}

		/// <summary>
		/// Leaves the timers running, so a scheduled RunGeneration can fill the freed slots again.
		/// </summary>
		public void ClearGenerator()
		{
			ClearSpawnedObjects();
			ResetCounters();
		}

		/// <summary>
		/// The first spawn happens after spawnWaitTime, not immediately.
		/// </summary>
		public void StartGeneratingTimed()
		{
			ScheduleNextSpawn();
		}

		private bool IsTriggerTag(string tag)
		{
			return System.Array.IndexOf(triggerTags, tag) >= 0;
		}

		public void EnableRuntime()
		{
			runtimeEnabled = true;
			StartGenerating();
		}

		private bool MatchesTriggerTag(string tag)
		{
			return runtimeEnabled && IsTriggerTag(tag);
		}

		public void DisableRuntime()
		{
			runtimeEnabled = false;
			StopGenerating();
		}

		/// <summary>
		/// Scans every generator in the scene on each call. A position counts when it lies within
		/// another enabled generator's spawnRadius of that generator's transform.
		/// </summary>
		private bool IsInsideOtherGenerator(Vector3 position)
		{
			foreach (PopulationGenerator generator in FindObjectsOfType<PopulationGenerator>())
			{
				if (generator != this && generator.IsWithinActiveGenerator(position))
				{
					return true;
				}
			}
			return false;
		}

		public void RefreshGenerator()
		{
			CountDestroyedSpawns();
			UpdateFocus();
		}

		private Vector3 GetGeneratorPosition()
		{
			return areaType == AreaType.SpawnAtWaypoints ? GetWaypointSpawnPosition() : transform.position;
		}

		/// <summary>
		/// Reuses the spawnedObject field as a cursor, because the focus helpers read it. After the
		/// loop it refers to the last live entry.
		/// </summary>
		private void UpdateFocus()
		{
			foreach (GameObject spawned in spawnedObjects)
			{
				if (spawned != null)
				{
					spawnedObject = spawned;
					FocusSpawnedObject();
				}
			}
		}

		/// <summary>
		/// The double modulo maps negative indices too: with 4 children, -1 gives 3 and 9 gives 1.
		/// At least one child is required, since a modulo by zero throws.
		/// </summary>
		public int GetLoopedWaypointIndex(int waypointIndex)
		{
			return (waypointIndex % waypointGroup.childCount + waypointGroup.childCount) % waypointGroup.childCount;
		}

		private void HandleInstantTrigger(Collider other)
		{
			StartGeneratingTriggerInstant();
		}

		public Vector3 GetRandomWaypointPosition(int waypointIndex)
		{
			return GetWaypointPosition(GetRandomWaypointIndex(waypointIndex));
		}

		public bool IsValidWaypointIndex(int waypointIndex)
		{
			return waypointIndex >= 0 && waypointIndex < waypointGroup.childCount;
		}

		/// <summary>
		/// With no object tagged "Player" this returns false, so proximity generation keeps
		/// polling.
		/// </summary>
		private bool IsNearPlayer(Vector3 position)
		{
			GameObject player = GameObject.FindWithTag("Player");
			return player != null && Vector3.Distance(player.transform.position, position) <= proximityDistance;
		}

		private void HandleCustomTrigger(Collider other)
		{
			ManualGeneration();
		}

		public int GetClampedWaypointIndex(int waypointIndex)
		{
			return Mathf.Clamp(waypointIndex, 0, waypointGroup.childCount - 1);
		}

		/// <summary>
		/// Callers must already have checked that spawnedObject has an NPCEvents component; the
		/// enum is passed as its integer value.
		/// </summary>
		private void ApplyFocus()
		{
			NPCEvents npc = spawnedObject.GetComponent<NPCEvents>();
			npc.tagToFocus = focusTag;
			npc.objectsToFocus = focusObjects;
			npc.SetFocusType((int)focusType);
		}

		/// <summary>
		/// Applies only if an object with focusTag exists right now. Otherwise the NPC keeps its
		/// previous settings until a focus-tag collider entering calls UpdateFocus.
		/// </summary>
		private void FocusOnTaggedObjects()
		{
			if (HasObjectWithTag(focusTag))
			{
				ApplyFocus();
			}
		}

		/// <summary>
		/// Runs on every physics step while the collider stays inside; the IsInvoking guard in
		/// ScheduleNextSpawn keeps the calls from stacking.
		/// </summary>
		private void HandleTriggerStay(Collider other)
		{
			if (runtimeMethod == RuntimeMethod.TriggerTimed && MatchesTriggerTag(other.tag))
			{
				ScheduleNextSpawn();
			}
		}

		/// <summary>
		/// Casts from elevationLevel above the point downward for twice that distance, so it hits
		/// surfaces within ±elevationLevel of the point (level 10 at y 0 covers 10 down to -10). An
		/// empty spawnOnTags accepts any surface.
		/// </summary>
		private bool IsOnSpawnTag(Vector3 position)
		{
			return Physics.Raycast(position + Vector3.up * elevationLevel, Vector3.down, out RaycastHit hit, elevationLevel * 2f) && IsSpawnSurface(hit.collider.tag);
		}

		private Vector3 GetFormationPositionZ()
		{
			return GetGeneratorPosition() + Vector3.forward * (spawnRadius * 2f * (spawnIndex % totalToSpawn) / totalToSpawn - spawnRadius);
		}

		private void FocusOnObjectList()
		{
			if (focusObjects.Length > 0)
			{
				ApplyFocus();
			}
		}

		/// <summary>
		/// Casts around the spawned object's current position and falls back to the spawner's
		/// height when nothing is hit.
		/// </summary>
		private Vector3 GetRaycastPosition()
		{
			if (Physics.Raycast(GetElevatedPosition(), Vector3.down, out RaycastHit hit, elevationLevel * 2f))
			{
				return hit.point;
			}
			return GetSpawnerHeightPosition();
		}

		private bool IsOverlappingSpawn(Vector3 position)
		{
			return IsTooCloseToSpawned(position);
		}

		private bool IsFocusTag(string tag)
		{
			return focusType == FocusType.FocusOnTags && tag == focusTag;
		}

		private void ScheduleNextSpawn()
		{
			// Guarantees at most one pending RunGeneration, whatever the number of callers.
			if (!IsInvoking(nameof(RunGeneration)))
			{
				Invoke(nameof(RunGeneration), spawnWaitTime);
			}
		}

		public void CancelGeneration()
		{
			StopGenerating();
			ClearSpawnedObjects();
		}

		/// <summary>
		/// Returns false only at the last waypoint of a GoThruRouteOnce route.
		/// </summary>
		public bool HasNextWaypoint(int waypointIndex)
		{
			return routeType != RouteType.GoThruRouteOnce || !IsLastWaypoint(waypointIndex);
		}

		/// <summary>
		/// Trigger and Custom methods do nothing here; they wait for trigger callbacks.
		/// </summary>
		private void BeginGeneration()
		{
			if (runtimeMethod == RuntimeMethod.Instant)
			{
				StartGeneratingInstant();
			}
			else if (runtimeMethod == RuntimeMethod.Timed)
			{
				StartGeneratingTimed();
			}
		}

		public Vector3 GetLoopedWaypointPosition(int waypointIndex)
		{
			return GetWaypointPosition(GetLoopedWaypointIndex(waypointIndex));
		}

		public Vector3 GetFollowingWaypointPosition(int waypointIndex)
		{
			return GetNextWaypointPosition(waypointIndex);
		}

		private Vector3 GetCustomHeightPosition()
		{
			return new Vector3(spawnedObject.transform.position.x, customHeight, spawnedObject.transform.position.z);
		}

		public void ManualGeneration()
		{
			GenerateNext();
		}

		private Vector3 GetRandomHeightPosition()
		{
			// Random.Range works with either bound order, so customHeight may lie below the
			// spawner.
			return new Vector3(spawnedObject.transform.position.x, Random.Range(transform.position.y, customHeight), spawnedObject.transform.position.z);
		}

		/// <summary>
		/// Compares horizontal distance only, by moving each spawn to the candidate's height. For
		/// example, a spawn at (0,5,0) and a candidate at (0.6,0,0.6) are about 0.85 apart, so the
		/// candidate is blocked.
		/// </summary>
		private bool IsTooCloseToSpawned(Vector3 position)
		{
			foreach (GameObject spawned in spawnedObjects)
			{
				if (spawned != null && Vector3.Distance(new Vector3(spawned.transform.position.x, position.y, spawned.transform.position.z), position) < 1f)
				{
					return true;
				}
			}
			return false;
		}

		private bool IsPositionFree(Vector3 position)
		{
			// A ground hit is required only in raycast-height mode; the surface, elevation and
			// other-generator checks apply only with awarenessEnabled.
			return !IsPositionBlocked(position) && (yPosition != HeightMode.UseRaycastHeight || IsOnGround(position)) && (!awarenessEnabled || IsAwayFromObstacles(position));
		}

		public void StartGeneratingTriggerInstant()
		{
			DisableProximity();
			StartGeneratingInstant();
		}

		public void StartGeneratingTriggerTimed()
		{
			DisableProximity();
			StartGeneratingTimed();
		}

		/// <summary>
		/// Formation mode resets spawnIndex so the line starts at -spawnRadius; random mode keeps
		/// the current index.
		/// </summary>
		public void StartGeneratingInstant()
		{
			if (formationType == FormationType.Random)
			{
				SpawnAll();
			}
			else
			{
				SpawnInFormation();
			}
		}

		private void StartGenerating()
		{
			if (runtimeEnabled)
			{
				TryBeginGeneration();
			}
		}

		private bool IsWithinOtherGeneratorProximity(Vector3 position)
		{
			return IsInsideOtherGenerator(position);
		}

		/// <summary>
		/// Calls BeginGeneration directly, skipping the runtimeEnabled flag, the probability roll
		/// and the proximity poll.
		/// </summary>
		public void ResetAndRegenerate()
		{
			ResetGenerator();
			BeginGeneration();
		}

		private bool IsWithinActiveGenerator(Vector3 position)
		{
			return runtimeEnabled && Vector3.Distance(transform.position, position) <= spawnRadius;
		}

		/// <summary>
		/// Frees the slots of destroyed objects first so this attempt can reuse them.
		/// </summary>
		public void GenerateNext()
		{
			CountDestroyedSpawns();
			SpawnObject();
		}

		public Transform GetShuffledWaypoint(int index)
		{
			return GetRandomWaypoint(index);
		}

		/// <summary>
		/// Leaves the slot arrays untouched; callers that need empty slots clear them separately.
		/// </summary>
		public void ResetCounters()
		{
			totalSpawned = 0;
			spawnsDestroyed = 0;
			currentWave = 0;
			ResetWaypoints();
		}

		public int GetWrappedNextIndex(int waypointIndex)
		{
			return GetLoopedWaypointIndex(waypointIndex + 1);
		}

		public Vector3 GetWrappedNextPosition(int waypointIndex)
		{
			return GetWaypointPosition(GetWrappedNextIndex(waypointIndex));
		}

		public int GetWrappedPreviousIndex(int waypointIndex)
		{
			return GetLoopedWaypointIndex(waypointIndex - 1);
		}

		/// <summary>
		/// Cancels any pending poll so it cannot fire again after generation has begun.
		/// </summary>
		private void StartWithoutProximity()
		{
			DisableProximity();
			BeginGeneration();
		}

		private void StartUnfocused()
		{
			spawnedObject.GetComponent<NPCEvents>().SetFocusType((int)FocusType.DoNotFocus);
		}

		public Transform GetTaggedRouteWaypoint(int index)
		{
			return GetWaypointAt(index);
		}

		private void DestroySpawnedObjects()
		{
			foreach (GameObject spawned in spawnedObjects)
			{
				if (spawned != null)
				{
					Destroy(spawned);
				}
			}
		}

		/// <summary>
		/// Destroyed Unity objects compare equal to null. Clearing the flag makes each destroyed
		/// object count once, and an object destroyed this frame is still counted as present until
		/// the end of the frame.
		/// </summary>
		private void CountDestroyedSpawns()
		{
			for (int i = 0; i < spawnedObjects.Length; i++)
			{
				if (spawnSlotsUsed[i] && spawnedObjects[i] == null)
				{
					spawnSlotsUsed[i] = false;
					spawnsDestroyed++;
				}
			}
		}

		private bool IsSpawnSurface(string tag)
		{
			return spawnOnTags.Length == 0 || IsSpawnOnTag(tag);
		}

		private bool IsWithinProximity(Vector3 position)
		{
			return !proximityEnabled || IsNearPlayer(position);
		}

		public Transform GetActiveWaypoint(int index)
		{
			return GetWaypointAt(GetClampedWaypointIndex(index));
		}

		private Vector3 GetElevatedPosition()
		{
			return spawnedObject.transform.position + Vector3.up * elevationLevel;
		}

		private void StopScheduledSpawns()
		{
			CancelInvoke(nameof(RunGeneration));
		}

		public bool HasPreviousWaypoint(int waypointIndex)
		{
			return routeType != RouteType.GoThruRouteOnce || !IsFirstWaypoint(waypointIndex);
		}

		/// <summary>
		/// The candidate must lie below the generator's height plus elevationLevel.
		/// </summary>
		private bool IsBelowElevation(Vector3 position)
		{
			return position.y < transform.position.y + elevationLevel;
		}

		public Vector3 GetWaypointPositionByID(int waypointIndex)
		{
			return GetWaypointPosition(waypointIndex);
		}

		private void HandleTriggerExit(Collider other)
		{
			if (runtimeMethod == RuntimeMethod.TriggerTimed && MatchesTriggerTag(other.tag))
			{
				PauseGenerating();
			}
		}

		private void Start()
		{
			InitializeSpawnPool();
			StartGenerating();
		}

		public void RestartGenerator()
		{
			ResetGenerator();
			StartGenerating();
		}

		public Transform GetWaypointByID(int index)
		{
			return GetWaypointAt(index);
		}

		private bool IsAwayFromObstacles(Vector3 position)
		{
			return IsOnSpawnTag(position) && IsBelowElevation(position) && IsClearOfOthers(position);
		}

		/// <summary>
		/// A new wave starts only when every slot is empty, meaning the whole previous wave is
		/// gone.
		/// </summary>
		private void UpdateWaves()
		{
			CountDestroyedSpawns();
			if (System.Array.IndexOf(spawnSlotsUsed, true) < 0)
			{
				SpawnWave();
			}
		}

		public Vector3 GetCurrentWaypointPosition(int waypointIndex)
		{
			return GetWaypointPosition(GetClampedWaypointIndex(waypointIndex));
		}

		private void FocusSpawnedObject()
		{
			if (spawnedObject.GetComponent<NPCEvents>() == null)
			{
				return;
			}
			if (focusType == FocusType.FocusOnTags)
			{
				FocusOnTaggedObjects();
			}
			else if (focusType == FocusType.FocusOnObjects)
			{
				FocusOnObjectList();
			}
			else
			{
				StartUnfocused();
			}
		}

		/// <summary>
		/// Cycles through the waypoints by spawn count: with 3 waypoints, spawns 0..4 use 0, 1, 2,
		/// 0, 1.
		/// </summary>
		private Vector3 GetWaypointSpawnPosition()
		{
			return GetWaypointPosition(GetLoopedWaypointIndex(spawnIndex));
		}

		private bool IsOnGround(Vector3 position)
		{
			return Physics.Raycast(position + Vector3.up * elevationLevel, Vector3.down, out _, elevationLevel * 2f);
		}

		private void SpawnInFormation()
		{
			ResetWaypoints();
			SpawnAll();
		}

		private Vector3 GetSpawnerHeightPosition()
		{
			return new Vector3(spawnedObject.transform.position.x, transform.position.y, spawnedObject.transform.position.z);
		}

		private Vector3 GetRandomOffset()
		{
			// Uniform within a horizontal disc of spawnRadius; y stays at the centre's height.
			Vector2 point = Random.insideUnitCircle;
			return new Vector3(point.x, 0f, point.y) * spawnRadius;
		}

		/// <summary>
		/// IsRouteComplete uses &gt;= and also accepts indices past the end.
		/// </summary>
		public bool DoesRouteEnd(int waypointIndex)
		{
			return routeType == RouteType.GoThruRouteOnce && IsLastWaypoint(waypointIndex);
		}

		private void ResetWaypoints()
		{
			spawnIndex = 0;
		}

		private void DisableProximity()
		{
			CancelInvoke(nameof(ContinueGeneration));
		}

		public Vector3 GetWaypointPosition(int waypointIndex)
		{
			return GetWaypointAt(waypointIndex).position;
		}

		/// <summary>
		/// With 4 waypoints at index 3: a loop route gives 0, a once route stays at 3, and a random
		/// route gives any index.
		/// </summary>
		public int GetNextWaypointIndex(int waypointIndex)
		{
			return routeType switch
			{
				RouteType.GoThruRouteLoop => GetWrappedNextIndex(waypointIndex),
				RouteType.GoThruRouteOnce => GetClampedWaypointIndex(waypointIndex + 1),
				_ => GetRandomWaypointIndex(waypointIndex)
			};
		}

		private bool IsSpawnOnTag(string tag)
		{
			return System.Array.IndexOf(spawnOnTags, tag) >= 0;
		}

		public Vector3 GetNextRoutePosition(int waypointIndex)
		{
			return GetNextWaypointPosition(waypointIndex);
		}

		/// <summary>
		/// When proximity is disabled this starts at once. Otherwise it polls every second until
		/// the player comes within proximityDistance.
		/// </summary>
		private void ContinueGeneration()
		{
			if (IsWithinProximity(transform.position))
			{
				StartWithoutProximity();
			}
			else
			{
				Invoke(nameof(ContinueGeneration), 1f);
			}
		}

		private void AssignRoute()
		{
			NPCEvents npc = spawnedObject.GetComponent<NPCEvents>();
			if (npc != null && waypointGroup != null)
			{
				npc.popGen = this;
				// Spawns at a waypoint start their route there, and spawns at the generator start
				// at index 0.
				npc.initialWaypointIndex = areaType == AreaType.SpawnAtWaypoints ? GetLoopedWaypointIndex(spawnIndex) : 0;
				npc.canMove = true;
			}
		}

		public bool IsRouteComplete(int waypointIndex)
		{
			return routeType == RouteType.GoThruRouteOnce && waypointIndex >= waypointGroup.childCount - 1;
		}

		public void ForceSpawn()
		{
			GenerateNext();
		}

		private void PlaceSpawnedObject()
		{
			// Sets the height before AssignRoute and FocusSpawnedObject run.
			spawnedObject.transform.position = yPosition switch
			{
				HeightMode.UseRaycastHeight => GetRaycastPosition(),
				HeightMode.UseSpawnerHeight => GetSpawnerHeightPosition(),
				HeightMode.UseRandomHeight => GetRandomHeightPosition(),
				_ => GetCustomHeightPosition()
			};
			AssignRoute();
			FocusSpawnedObject();
		}

		private void TryBeginGeneration()
		{
			// Random.Range(0, 100) yields 0..99, so chance 30 passes 30% of the time, 0 never
			// passes and 100 always does. The roll happens once per StartGenerating call.
			if (!useProbability || Random.Range(0, 100) < chance)
			{
				ContinueGeneration();
			}
		}

		private void RunGeneration()
		{
			if (manageWaves)
			{
				UpdateWaves();
			}
			else
			{
				GenerateNext();
			}
			// Reschedules itself until the lifetime limit is reached; wave mode is capped by the
			// same limit.
			if (spawnForever || totalSpawned < totalToSpawn)
			{
				ScheduleNextSpawn();
			}
		}

		public Transform GetWaypointAt(int index)
		{
			return waypointGroup.GetChild(index);
		}

		private bool IsClearOfOthers(Vector3 position)
		{
			return !IsWithinOtherGeneratorProximity(position);
		}

		private void HandleTriggerEntered(Collider other)
		{
			// The focus refresh happens even when runtime is disabled. Instant and Timed methods
			// ignore triggers, and Custom spawns one object per entry.
			if (IsFocusTag(other.tag))
			{
				UpdateFocus();
			}
			if (!MatchesTriggerTag(other.tag))
			{
				return;
			}
			if (runtimeMethod == RuntimeMethod.TriggerInstant)
			{
				HandleInstantTrigger(other);
			}
			else if (runtimeMethod == RuntimeMethod.TriggerTimed)
			{
				HandleTimedTrigger(other);
			}
			else if (runtimeMethod == RuntimeMethod.Custom)
			{
				HandleCustomTrigger(other);
			}
		}

		public Transform GetNamedRouteWaypoint(int index)
		{
			return GetWaypointAt(index);
		}

		[Header("---------- SPAWN SETTINGS ----------")]
		public GameObject[] objectsToSpawn;

		/// <summary>
		/// The most recent spawn, which the placement and focus helpers work on.
		/// </summary>
		private GameObject spawnedObject;

		public float spawnRadius;

		/// <summary>
		/// Sets both the pool size and the lifetime limit.
		/// </summary>
		public int totalToSpawn;

		public AreaType areaType;

		[Header("Place objects under this Parent?")]
		public bool useSpawnerParent;

		[Header("Spawn Forever? (Overrides total to spawn)")]
		public bool spawnForever;

		[Header("---------- WAYPOINT ROUTE ----------")]
		public Transform waypointGroup;

		[Header("Waypoint Path Type")]
		public RouteType routeType;

		[Header("---------- RUNTIME SETTINGS ----------")]
		public bool runtimeEnabled;

		public RuntimeMethod runtimeMethod;

		[Range(0f, 999f)]
		[Header("---------- IF USING TIMED SPAWNING ----------")]
		[Header("Seconds to wait before next spawn?")]
		public float spawnWaitTime;

		[Header("---------- OBJECT HEIGHT POSITION ----------")]
		public HeightMode yPosition;

		[Header("If using Custom Height")]
		public float customHeight;

		/// <summary>
		/// Incremented per wave and zeroed on reset.
		/// </summary>
		private int currentWave;

		[Header("---------- WAVE MANAGEMENT (only if Timed) ----------")]
		public bool manageWaves;

		/// <summary>
		/// The number of attempts per wave; the pool size still limits the result.
		/// </summary>
		public int maxConcurrentNPC;

		[Header("---------- FORMATIONS ----------")]
		public FormationType formationType;

		[Header("---------- PROXIMITY CHECK ----------")]
		public bool proximityEnabled;

		[Range(0f, 60f)]
		public float proximityDistance;

		[Range(0f, 100f)]
		private GameObject[] spawnedObjects;

		/// <summary>
		/// Parallel to spawnedObjects; true marks an occupied slot.
		/// </summary>
		private bool[] spawnSlotsUsed;

		[HideInInspector]
		public int spawnsDestroyed;

		[Header("---------- PROBABILITY SETTINGS (runtime only) ----------")]
		public bool useProbability;

		[Header("% Chance to Activate")]
		public int chance;

		[Header("---------- OBSTACLE AWARENESS PLACEMENTS ----------")]
		public bool awarenessEnabled;

		public string[] spawnOnTags;

		[Range(2f, 100f)]
		public float elevationLevel;

		[Header("---------- TRIGGERS (if using Triggers) ----------")]
		public string[] triggerTags;

		[Header("---------- AUTO-FOCUS SETTINGS ----------")]
		public FocusType focusType;

		public string focusTag;

		public GameObject[] focusObjects;

		[Header("EDITOR SETTINGS")]
		public Color radialColor;

		[Header("RUNTIME DEBUG USE")]
		public int totalSpawned;

		/// <summary>
		/// Advances only on a successful spawn. It drives both the formation offset and the
		/// waypoint choice, and ResetWaypoints zeroes it.
		/// </summary>
		private int spawnIndex;

		public enum AreaType
		{
			SpawnAtGenerator,
			SpawnAtWaypoints
		}

		public enum RouteType
		{
			GoThruRouteLoop,
			GoThruRouteOnce,
			GoRandomWaypoint
		}

		/// <summary>
		/// Instant and Timed start from Start; the trigger methods wait for tagged colliders.
		/// </summary>
		public enum RuntimeMethod
		{
			Instant,
			Timed,
			TriggerInstant,
			TriggerTimed,
			Custom
		}

		public enum HeightMode
		{
			UseRaycastHeight,
			UseSpawnerHeight,
			UseRandomHeight,
			UseCustomHeight
		}

		public enum FormationType
		{
			Random,
			SpawnOnX,
			SpawnOnZ
		}

		public enum FocusType
		{
			DoNotFocus,
			FocusOnTags,
			FocusOnObjects
		}
	}
}
