	/*
	 * Board values: positions, square contents and the enums that level files use.
	 * SquarePosition.New returns one shared object per coordinate, so positions compare by
	 * reference and can serve as set and dictionary keys, and each square's model hangs off its
	 * position. A square holds at most one container, which may hold a drop, plus obstacles, of
	 * which the first decides whether the drop can be swapped.
	 */
	using System.Collections.Generic;
	using System.Linq;

	namespace Match3
	{
		public class SquarePosition
		{
			/// <summary>
			/// Indexed by coordinate + 16, so (0,0) sits at [16,16]; New takes only the -16 to 15
			/// range that Contains checks.
			/// </summary>
			private static SquarePosition[,] table = new SquarePosition[32, 32];

			public int col, row;
			public SquareModel squareModel;

			public static SquarePosition New(int col, int row) =>
				table[col + 16, row + 16] ??= new SquarePosition { col = col, row = row };

			public static bool Contains(int col, int row) => col >= -16 && col < 16 && row >= -16 && row < 16;

			/// <summary>
			/// Results go through New, so (2,3) + (1,0) is the same object as New(3,3).
			/// </summary>
			public static SquarePosition operator +(SquarePosition a, SquarePosition b) => New(a.col + b.col, a.row + b.row);

			public static SquarePosition operator -(SquarePosition a, SquarePosition b) => New(a.col - b.col, a.row - b.row);

			public override string ToString() => "(" + col + "," + row + ")";
		}

		public class SquareModel
		{
			public SquarePosition pos;
			public SquareType type;
			public Container container;
			public List<Obstacle> obstacles = new List<Obstacle>();
			public bool exitPoint;

			public bool IsEmpty() => container == null;

			public bool HasDrop() => container?.drop != null;

			public bool HasObstacle() => obstacles.Count > 0;

			public bool IsSwapable() => type == SquareType.Normal && HasDrop() && (!HasObstacle() || obstacles[0].allowRainbowSelection);
		}

		public class Container
		{
			public Drop drop;
		}

		public class Drop
		{
			public DropType type;
			public bool allowRainbowSelection => type != DropType.Collectable;
		}

		public class Obstacle
		{
			private static readonly ObstacleType[] covering =
			{
				ObstacleType.Box1, ObstacleType.Chain1, ObstacleType.Coconut1, ObstacleType.Honey1, ObstacleType.IceCream1,
				ObstacleType.IceCreamSpecial1, ObstacleType.IceCube1
			};

			public ObstacleType type;
			/// <summary>
			/// Covering is judged on the base type, so Box2 covers like Box1, while Biscuit, Jam,
			/// Garland and walls do not cover.
			/// </summary>
			public bool allowRainbowSelection => !covering.Contains(type.GetBaseType());
		}

		public enum SquareType
		{
			Empty,
			Normal
		}

		/// <summary>
		/// The order matters: Red to Yellow are treated as the plain colours, and Print indexes its
		/// letters by value.
		/// </summary>
		public enum DropType
		{
			None,
			Red,
			Green,
			Blue,
			Yellow,
			Horizontal,
			Vertical,
			Rainbow,
			Collectable
		}

		/// <summary>
		/// The names match DropType's power-up members, which DropManager relies on when it parses
		/// one into the other.
		/// </summary>
		public enum PowerUpType
		{
			None,
			Horizontal,
			Vertical,
			Rainbow
		}

		public enum ObstacleType
		{
			Biscuit1,
			Biscuit2,
			Box1,
			Box2,
			Chain1,
			Coconut1,
			Honey1,
			IceCream1,
			IceCreamSpecial1,
			IceCube1,
			Jam1,
			Garland1,
			WallDown,
			WallLeft,
			WallRight,
			WallUp
		}

		public static class ObstacleTypeExtensions
		{
			public static ObstacleType GetBaseType(this ObstacleType type) => type switch
			{
				ObstacleType.Biscuit2 => ObstacleType.Biscuit1,
				ObstacleType.Box2 => ObstacleType.Box1,
				_ => type
			};
		}

		public enum ACTION_MODE_TYPE
		{
			Click
		}
	}
