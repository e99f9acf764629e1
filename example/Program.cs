	/*
	 * Builds one inactive scene object holding every manager, gives the pools their configs and
	 * injected service, and only then activates it, so every Awake has set its Instance before the
	 * level starts. Main then reads commands until input ends. "wait" advances the clock so that
	 * due coroutines run, while click, double and swap pass squares to the player controller. The
	 * board and status line are printed after every non-blank line, whether or not it was a known
	 * command.
	 */
	using System;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using UnityEngine;
	using Zenject;

	namespace Match3
	{
		// Plays the engine's part: builds the scene, feeds typed input, moves the clock, prints the board.
		public static class Program
		{
			/// <summary>
			/// Start gives each name a pool config, and Main and Print look bins up by these same
			/// strings.
			/// </summary>
			private static readonly string[] binNames =
			{
				"ColorDrop", "Container", "SquareHighlightAnimation", "IceParticle", "BoxParticle", "ChainParticle",
				"CoconutParticle", "HoneyParticle", "IceCreamParticle", "IceCreamSpecialParticle", "JellyParticle",
				"JamParticle", "GarlandParticle", "WallParticlesHorizontal", "WallParticlesVertical"
			};

			public static void Start(LevelData level)
			{
				// A fixed seed makes the refill colours drawn by gravity repeat on every run, so
				// the same command input gives the same board.
				UnityEngine.Random.InitState(1);
				var scene = new GameObject("Match3");
				scene.SetActive(false);
				scene.AddComponent<LevelManager>();
				scene.AddComponent<BoardManager>();
				scene.AddComponent<DebugManager>();
				scene.AddComponent<BoosterManager>();
				scene.AddComponent<StateManager>();
				scene.AddComponent<LimitManager>();
				scene.AddComponent<TargetManager>();
				scene.AddComponent<Match3TutorialManager>();
				scene.AddComponent<WallManager>();
				scene.AddComponent<ObstacleManager>();
				scene.AddComponent<CarpetManager>();
				scene.AddComponent<ContainerManager>();
				scene.AddComponent<MatchManager>();
				scene.AddComponent<DropManager>();
				scene.AddComponent<GravityManager>();
				scene.AddComponent<PowerUpManager>();
				scene.AddComponent<HintManager>();
				scene.AddComponent<ServiceProvider>();
				scene.AddComponent<PlayerControlManager>().selectionIndicator = new GameObject("Selection").AddComponent<Animator>();
				var pools = scene.AddComponent<PoolManager>();
				pools.poolTuples = new GameObjectPoolConfigDictionary();
				foreach (var name in binNames)
					pools.poolTuples[new GameObject(name)] = new PoolConfig();
				var container = new DiContainer();
				container.BindInstance(new DeviceQualityManager());
				container.Inject(pools);
				scene.SetActive(true);
				LevelManager.Instance.StartLevel(level);
			}

			public static LevelData Load(string path) => JsonUtility.FromJson<LevelData>(File.ReadAllText(path));

			public static void Main(string[] args)
			{
				Start(Load(args[0]));
				foreach (var name in binNames)
					Console.WriteLine(name + ": " + TrashMan.recycleBinForGameObjectName(name).instances.Count);
				Print();
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (words.Length == 0)
						continue;
					var player = PlayerControlManager.Instance;
					// Seconds are parsed in invariant culture, so "0.5" reads the same under any
					// locale.
					if (words[0] == "wait")
						Time.Advance(float.Parse(words[1], CultureInfo.InvariantCulture));
					else if (words[0] == "click")
						player.OnClick(At(words, 1));
					else if (words[0] == "double")
						player.OnDoubleClick(At(words, 1));
					else if (words[0] == "swap")
						player.OnSwap(At(words, 1), At(words, 3));
					Print();
				}
			}

			/// <summary>
			/// Reads a column, then a row: in "swap 1 2 1 3", At(words, 1) gives (1,2) and
			/// At(words, 3) gives (1,3).
			/// </summary>
			private static SquarePosition At(string[] words, int i) => SquarePosition.New(int.Parse(words[i]), int.Parse(words[i + 1]));

			/// <summary>
			/// The board maps row r to y = -r and its transform stays at the origin here, so (2,-3)
			/// comes back as column 2, row 3.
			/// </summary>
			private static SquarePosition Square(Vector3 position) => SquarePosition.New((int)position.x, -(int)position.y);

			// A cell is its drop's letter (. when empty, blank for a hole) and a mark: * highlight,
			// # covered, _ carpet.
			private static void Print()
			{
				var highlights = TrashMan.recycleBinForGameObjectName("SquareHighlightAnimation").instances
					.Where(i => i.activeSelf).Select(i => Square(i.transform.position)).ToList();
				foreach (var row in BoardManager.Instance.positions.GroupBy(p => p.row))
				{
					Console.WriteLine(string.Concat(row.Select(p =>
					{
						var model = p.squareModel;
						if (model.type == SquareType.Empty)
							return "   ";
						// The highlight mark wins over the cover, and the cover wins over the
						// carpet; only the first obstacle decides whether a square shows as
						// covered.
						var mark = highlights.Contains(p) ? '*' : model.HasObstacle() && !model.obstacles[0].allowRainbowSelection ? '#' :
							CarpetManager.Instance.HasCarpet(p) ? '_' : ' ';
						// The string is indexed by the DropType value: None gives '.', Red 'R',
						// Horizontal 'H', Rainbow (7) 'X' and Collectable 'C'.
						return " " + (model.HasDrop() ? ".RGBYHVXC"[(int)model.container.drop.type] : '.') + mark;
					})));
				}
				var indicator = PlayerControlManager.Instance.selectionIndicator;
				// Targets print as type and count left, for example "moves 12, targets Red 3,
				// selected (2,4)".
				Console.WriteLine("moves " + LimitManager.Instance.moves + ", targets " +
					string.Join(" ", TargetManager.Instance.targets.Select(t => t.Key + " " + t.Value)) + ", selected " +
					(indicator.gameObject.activeSelf ? Square(indicator.transform.position).ToString() : "none"));
			}
		}
	}
