	/*
	 * Gives the shape of a level file: width times height squares in row-major order, targets as a
	 * drop type and count, and tutorial steps as lists of column, row pairs.
	 */
	using System;
	using System.Collections.Generic;

	namespace Match3
	{
		[Serializable]
		public class LevelData
		{
			public int width, height, moves;
			public List<SquareData> squares;
			public List<TargetData> targets;
			public List<int[]> tutorial;
		}

		[Serializable]
		public class SquareData
		{
			public SquareType squareType;
			public DropType dropType;
			public bool carpet, exitPoint;
			public List<ObstacleData> obstacles;
		}

		[Serializable]
		public class ObstacleData
		{
			public ObstacleType obstacleType;
		}

		[Serializable]
		public class TargetData
		{
			public DropType dropType;
			public int count;
		}
	}
