	/*
	 * Sets up TrashMan recycle bins for each level. InitPool registers a bin for each configured
	 * prefab that has none yet. It then counts the level's non-empty squares and its obstacles by
	 * base type. Drop, container and highlight bins are sized to the square count. Particle bins
	 * are sized to the obstacle counts, capped by limits that are halved on low-quality devices.
	 * The particle helpers read obstacleCounts, so they are valid only after InitPool has rebuilt
	 * it.
	 */
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenject;

	[Serializable]
	public class GameObjectPoolConfigDictionary : SerializableDictionary<GameObject, PoolConfig>
	{
	}

	[Serializable]
	public class PoolConfig
	{
		/// <summary>
		/// Instances created up front; maintainCount is the pool size kept after culling, and
		/// culling is turned on only when maintainCount is above 0, running every cullDelay.
		/// </summary>
		public int initialCount;
		public int maintainCount;
		public float cullDelay;
	}

	namespace Match3
	{
		public class PoolManager : MonoBehaviour
		{
			[Inject]
			private DeviceQualityManager deviceQualityManager;

			public static PoolManager Instance;

			public GameObjectPoolConfigDictionary poolTuples;

			/// <summary>
			/// Rebuilt on each InitPool and keyed by GetBaseType(), so lookups must use base types.
			/// </summary>
			private Dictionary<ObstacleType, int> obstacleCounts = new Dictionary<ObstacleType, int>();

			private void Awake()
			{
				Instance = this;
			}

			public void InitPool(LevelData levelData)
			{
				obstacleCounts.Clear();

				foreach (var prefab in poolTuples.Keys)
				{
					// A prefab is registered only when it has no bin, so calling InitPool again
					// for later levels does not register it twice.
					if (TrashMan.recycleBinForGameObject(prefab) == null)
					{
						TrashMan.manageRecycleBin(new TrashManRecycleBin
						{
							prefab = prefab,
							instancesToPreallocate = poolTuples[prefab].initialCount,
							instancesToMaintainInPool = poolTuples[prefab].maintainCount,
							cullExcessPrefabs = poolTuples[prefab].maintainCount > 0,
							cullInterval = poolTuples[prefab].cullDelay
						});
					}
				}

				int squareCount = 0;

				foreach (var sqData in levelData.squares)
				{
					// Empty squares add nothing to the square count or the obstacle counts.
					if (sqData.squareType != SquareType.Empty)
					{
						squareCount++;

						if (sqData.obstacles != null)
						{
							foreach (var obstacleData in sqData.obstacles)
							{
								if (!obstacleCounts.ContainsKey(obstacleData.obstacleType.GetBaseType()))
								{
									obstacleCounts.Add(obstacleData.obstacleType.GetBaseType(), 0);
								}

								obstacleCounts[obstacleData.obstacleType.GetBaseType()]++;
							}
						}
					}
				}

				var colorDropBin = TrashMan.recycleBinForGameObjectName("ColorDrop");
				// Each bin is cleared, re-sized and re-initialized in that order; a level with 64
				// non-empty squares preallocates 64 drops, 64 containers and 64 highlights.
				colorDropBin.clearBin(true);
				colorDropBin.instancesToPreallocate = squareCount;
				colorDropBin.initialize();

				var containerBin = TrashMan.recycleBinForGameObjectName("Container");
				containerBin.clearBin(true);
				containerBin.instancesToPreallocate = squareCount;
				containerBin.initialize();

				var squareHighlight = TrashMan.recycleBinForGameObjectName("SquareHighlightAnimation");
				squareHighlight.clearBin(true);
				squareHighlight.instancesToPreallocate = squareCount;
				squareHighlight.initialize();

				// Low quality halves each cap with integer division: 50 becomes 25, and Jam's 10
				// becomes 5.
				var qualityDivisor = deviceQualityManager.IsLowQuality ? 2 : 1;

				InitObstacleParticlePool(ObstacleType.Biscuit1, "IceParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.Box1, "BoxParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.Chain1, "ChainParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.Coconut1, "CoconutParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.Honey1, "HoneyParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.IceCream1, "IceCreamParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.IceCube1, "JellyParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.Jam1, "JamParticle", 10 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.Garland1, "GarlandParticle", 50 / qualityDivisor);
				InitObstacleParticlePool(ObstacleType.IceCreamSpecial1, "IceCreamSpecialParticle", 50 / qualityDivisor);
				InitWallParticlePool();
			}

			private void InitObstacleParticlePool(ObstacleType type, string binName, int maxCount)
			{
				var particleBin = TrashMan.recycleBinForGameObjectName(binName);
				particleBin.clearBin(true);
				if (obstacleCounts.ContainsKey(type))
				{
					// Preallocation is the obstacle count capped at maxCount: 12 boxes with cap 50
					// give 12, and 80 give 50; a type absent from the level preallocates nothing.
					particleBin.instancesToPreallocate = Math.Min(obstacleCounts[type], maxCount);
				}
				else
				{
					particleBin.instancesToPreallocate = 0;
				}

				particleBin.instancesToMaintainInPool = maxCount;
				particleBin.initialize();
			}

			private void InitWallParticlePool()
			{
				// Counts from all four wall directions are summed and shared by the horizontal and
				// vertical bins, each preallocating at most 10; with no walls both bins are left
				// untouched.
				int count = 0;

				if (obstacleCounts.ContainsKey(ObstacleType.WallDown))
				{
					count += obstacleCounts[ObstacleType.WallDown];
				}

				if (obstacleCounts.ContainsKey(ObstacleType.WallLeft))
				{
					count += obstacleCounts[ObstacleType.WallLeft];
				}
				if (obstacleCounts.ContainsKey(ObstacleType.WallRight))
				{
					count += obstacleCounts[ObstacleType.WallRight];
				}
				if (obstacleCounts.ContainsKey(ObstacleType.WallUp))
				{
					count += obstacleCounts[ObstacleType.WallUp];
				}

				if (count > 0)
				{
					var wallParticleHorizontal = TrashMan.recycleBinForGameObjectName("WallParticlesHorizontal");
					wallParticleHorizontal.clearBin(true);
					wallParticleHorizontal.instancesToPreallocate = Math.Min(count, 10);
					wallParticleHorizontal.initialize();

					var wallParticleVertical = TrashMan.recycleBinForGameObjectName("WallParticlesVertical");
					wallParticleVertical.clearBin(true);
					wallParticleVertical.instancesToPreallocate = Math.Min(count, 10);
					wallParticleVertical.initialize();
				}
			}

			public void Clear()
			{
			}
		}
	}
