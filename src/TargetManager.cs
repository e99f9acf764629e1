	/*
	 * Tracks how many drops of each target type are still to clear, lowered by each drop that
	 * DestroyDrop removes.
	 */
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	namespace Match3
	{
		public class TargetManager : MonoBehaviour
		{
			public static TargetManager Instance;

			// What is left to clear of each target.
			public Dictionary<DropType, int> targets;

			private void Awake()
			{
				Instance = this;
			}

			public void Init(LevelData level) => targets = level.targets.ToDictionary(t => t.dropType, t => t.count);

			public void Commit(DropType type)
			{
				// Types that are not targets, and targets already at zero, are ignored, so counts
				// never drop below zero.
				if (targets.TryGetValue(type, out var left) && left > 0)
					targets[type] = left - 1;
			}

			/// <summary>
			/// A level without targets never counts as complete.
			/// </summary>
			public bool AreTargetsCompleteWithCommits() => targets.Count > 0 && targets.Values.All(left => left == 0);
		}
	}
