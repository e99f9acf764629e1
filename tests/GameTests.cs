	/*
	 * Plays levels end to end. Each test loads a level file, builds its scene with Program.Start,
	 * then drives PlayerControlManager with clicks, swaps and double clicks, and advances the
	 * shared clock so coroutines run. The assertions read the managers' static Instance
	 * singletons, the board positions and TrashMan's pools. Because that state and Console.Out
	 * belong to the whole process, the assembly turns off parallel test runs.
	 */
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using UnityEngine;
	using Xunit;

	[assembly: CollectionBehavior(DisableTestParallelization = true)]

	namespace Match3.Tests
	{
		public class GameTests
		{
			private static PlayerControlManager Player => PlayerControlManager.Instance;
			/// <summary>
			/// A selection shows as the indicator's GameObject being active, so this reads
			/// activeSelf.
			/// </summary>
			private static bool Selected => Player.selectionIndicator.gameObject.activeSelf;
			private static int Moves => LimitManager.Instance.moves;
			private static Dictionary<DropType, int> Targets => TargetManager.Instance.targets;

			/// <summary>
			/// Climbs four folders up from the test binary to the levels folder, where each level
			/// is named by its number.
			/// </summary>
			private static LevelData Level(int number) =>
				Program.Load(Path.Combine(AppContext.BaseDirectory, "../../../../levels/" + number + ".json"));

			private static void Start(LevelData level)
			{
				// The clock is static: the last test's coroutines end before this scene is built.
				Time.Advance(60);
				Program.Start(level);
			}

			private static SquarePosition At(int col, int row) => SquarePosition.New(col, row);

			/// <summary>
			/// Gives one token per board position in board order, left blank where a square has no
			/// drop, so two equal strings mean the same drops on the same squares.
			/// </summary>
			private static string Drops() => string.Join(" ", BoardManager.Instance.positions.Select(p => p.squareModel.container?.drop.type));

			private static int DropCount() => BoardManager.Instance.positions.Count(p => p.squareModel.HasDrop());

			/// <summary>
			/// Counts every instance a pool holds, whether active or not.
			/// </summary>
			private static int Held(string bin) => TrashMan.recycleBinForGameObjectName(bin).instances.Count;

			/// <summary>
			/// Highlights are placed with y set to the negated row, so the row is read back as
			/// minus y. Inactive pooled objects are skipped.
			/// </summary>
			private static IEnumerable<SquarePosition> Highlighted() => TrashMan.recycleBinForGameObjectName("SquareHighlightAnimation")
				.instances.Where(i => i.activeSelf).Select(i => At((int)i.transform.position.x, -(int)i.transform.position.y));

			[Fact]
			public void ClickSelectsMovesTheSelectionAndTimesOut()
			{
				Start(Level(1));
				Player.OnClick(At(0, 0));
				// A click on a second drop moves the selection instead of swapping, so the
				// indicator ends at x 3.
				Player.OnClick(At(3, 0));
				Assert.True(Selected);
				Assert.Equal(3, Player.selectionIndicator.transform.position.x);
				// Five seconds without input clears the selection.
				Time.Advance(5);
				Assert.False(Selected);
				// A hole, a square off the board, the Box, a drop under ice cream.
				Player.OnClick(At(0, 3));
				Player.OnClick(At(7, 0));
				Player.OnClick(At(3, 3));
				Player.OnClick(At(5, 0));
				Assert.False(Selected);
				BoosterManager.Instance.hammerSelected = true;
				Player.OnClick(At(0, 0));
				Assert.False(Selected);
			}

			[Fact]
			public void MatchingSwapClearsRefillsAndCounts()
			{
				Start(Level(1));
				// The second argument is a direction, not a square, so (1,0) means one column to
				// the right.
				Player.OnSwap(At(2, 5), At(1, 0));
				Time.Advance(1);
				Assert.Equal(34, DropCount());
				Assert.Equal(19, Moves);
				Assert.True(Targets[DropType.Blue] <= 12);
				// The Collectable fell onto its exit point.
				Assert.Equal(0, Targets[DropType.Collectable]);
			}

			/// <summary>
			/// Each case must leave the drops exactly as before and keep all 20 moves.
			/// </summary>
			[Theory]
			[InlineData(0, 0, 0, 1, false)] // no match
			[InlineData(2, 5, 1, 0, true)] // a square of the match locked
			[InlineData(4, 5, 1, 0, false)] // across the wall
			public void RefusedSwapLeavesTheBoardAndSpendsNoMove(int col, int row, int dirCol, int dirRow, bool lockMatch)
			{
				Start(Level(1));
				if (lockMatch)
					BoardManager.Instance.LockSquare(At(0, 5), "test");
				var before = Drops();
				Player.OnSwap(At(col, row), At(dirCol, dirRow));
				Time.Advance(1);
				Assert.Equal(before, Drops());
				Assert.Equal(20, Moves);
			}

			[Fact]
			public void DoubleClickFiresOnlyAPowerUp()
			{
				Start(Level(1));
				Player.OnDoubleClick(At(0, 0));
				Assert.Equal(20, Moves);
				Player.OnDoubleClick(At(4, 1));
				Assert.Equal(19, Moves);
				Assert.Equal(34, DropCount());
				// The power-up on row 1 is used up by the double click.
				Assert.DoesNotContain(BoardManager.Instance.positions, p => p.row == 1 && PowerUpManager.Instance.IsPowerUp(p));
			}

			[Fact]
			public void PowerUpSwapFiresAndTakesItsCarpet()
			{
				Start(Level(1));
				// With rows growing downward, the direction (0,-1) swaps (4,1) with (4,0).
				Player.OnSwap(At(4, 1), At(0, -1));
				Time.Advance(1);
				Assert.True(CarpetManager.Instance.HasCarpet(At(4, 0)));
				Assert.False(PowerUpManager.Instance.IsPowerUp(At(4, 0)));
				Assert.Equal(19, Moves);
			}

			[Fact]
			public void RainbowCaseCreatesTheLinePowerUpAfterItsWait()
			{
				Start(Level(1));
				Player.OnSwap(At(2, 2), At(0, -1));
				// The two advances bracket the wait. At 0.8 s the new power-up must not exist yet,
				// and by 1.1 s it must.
				Time.Advance(0.8f);
				Assert.True(BoardManager.Instance.IsLocked(At(2, 2)));
				Assert.True(At(2, 2).squareModel.IsEmpty());
				Predicate<SquarePosition> horizontalInColumn = p => p.col == 2 && p.squareModel.container?.drop.type == DropType.Horizontal;
				Assert.DoesNotContain(BoardManager.Instance.positions, horizontalInColumn);
				Time.Advance(0.3f);
				// Made on (2,2), it falls where the cascades below have left room.
				Assert.Contains(BoardManager.Instance.positions, horizontalInColumn);
				Assert.Equal(4, Highlighted().Count());
			}

			[Fact]
			public void RainbowPairClearsTheBoardAndReports()
			{
				Start(Level(1));
				// Console output is captured so the achievement report can be checked. It is
				// restored before the assertions run.
				var stdout = Console.Out;
				var output = new StringWriter();
				Console.SetOut(output);
				Player.OnSwap(At(2, 2), At(0, 1));
				Console.SetOut(stdout);
				Assert.Contains(SocialPlatformAchievementConstants.MATCH3_RAINBOW_RAINBOW_COMBO + ": 100", output.ToString());
				Assert.Equal(19, Moves);
				// Every uncovered Blue is gone.
				Assert.True(Targets[DropType.Blue] <= 4);
			}

			[Fact]
			public void PoolsAreSizedForTheLevel()
			{
				Start(Level(1));
				var bins = new[] { "ColorDrop", "SquareHighlightAnimation", "IceParticle", "BoxParticle", "IceCreamParticle", "IceCreamSpecialParticle", "JellyParticle", "WallParticlesVertical" };
				// The expected counts line up with the bins by position.
				Assert.Equal(new[] { 35, 35, 1, 1, 1, 0, 0, 1 }, bins.Select(Held));
			}

			[Theory]
			[InlineData(1024, 5)]
			[InlineData(4096, 10)]
			public void LowMemoryHalvesTheParticleCaps(int memory, int jamParticles)
			{
				var level = Level(1);
				// Every square gets a Jam1 obstacle, so the jam pool is filled to its cap.
				level.squares.ForEach(s => s.obstacles = new List<ObstacleData> { new ObstacleData { obstacleType = ObstacleType.Jam1 } });
				var memorySize = SystemInfo.systemMemorySize;
				// The fake memory size is in place only while the scene is built, then restored so
				// later tests see the real value.
				SystemInfo.systemMemorySize = memory;
				Start(level);
				SystemInfo.systemMemorySize = memorySize;
				// 1024 MB gives half the 4096 MB cap: 5 against 10.
				Assert.Equal(jamParticles, Held("JamParticle"));
			}

			[Fact]
			public void TutorialStepsGateTheBoard()
			{
				Start(Level(2));
				// On level 2 the tutorial first allows only the swap of (0,1) and (1,1). Clicks
				// and double clicks elsewhere select nothing and cost no move.
				Player.OnClick(At(2, 2));
				Assert.False(Selected);
				Player.OnDoubleClick(At(2, 1));
				Assert.Equal(10, Moves);
				Player.OnClick(At(0, 1));
				Player.OnClick(At(1, 1));
				Time.Advance(1);
				Assert.Equal(9, Moves);
				Assert.True(Match3TutorialManager.Instance.HasTutorial());
				// Once the tutorial steps are done, the same double click fires and the tutorial
				// ends.
				Player.OnDoubleClick(At(2, 1));
				Assert.Equal(8, Moves);
				Assert.False(Match3TutorialManager.Instance.HasTutorial());
			}

			[Fact]
			public void HintShowsAMatchingSwapAfterFiveQuietSeconds()
			{
				Start(Level(1));
				Time.Advance(4);
				// This refused swap still counts as input and restarts the quiet period. So no
				// hint shows 1.2 s after it, and the hint appears 5.2 s after it.
				Player.OnSwap(At(0, 0), At(0, 1));
				Time.Advance(1.2f);
				Assert.Empty(Highlighted());
				Time.Advance(4);
				Assert.Equal(new[] { At(0, 0), At(1, 0) }, Highlighted());
			}
		}
	}
