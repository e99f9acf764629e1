	/*
	 * Finds and clears straight lines of three to five same-coloured drops through a square.
	 * ApplyMatch rechecks a fitted line, clears it, leaves a power-up on the square for four or
	 * five, and runs gravity, which can chain into further matches.
	 */
	using System.Linq;
	using UnityEngine;

	namespace Match3
	{
		public class MatchManager : MonoBehaviour
		{
			public static MatchManager Instance;

			// Tried in this order, so the longest line wins.
			private Template[] templates =
			{
				Line(5, 1, 0, PowerUpType.Rainbow), Line(5, 0, 1, PowerUpType.Rainbow),
				Line(4, 1, 0, PowerUpType.Horizontal), Line(4, 0, 1, PowerUpType.Vertical),
				Line(3, 1, 0, PowerUpType.None), Line(3, 0, 1, PowerUpType.None)
			};

			private void Awake()
			{
				Instance = this;
			}

			public FittedTemplate FindFittedTemplate(SquarePosition pos)
			{
				var colour = ColourAt(pos);
				if (colour == DropType.None)
					return null;

				foreach (var template in templates)
					foreach (var offset in template.positions)
						if (template.positions.All(p => ColourAt(pos + p - offset) == colour))
							return new FittedTemplate { template = template, offsetPosition = offset };
				return null;
			}

			public bool ApplyMatch(SquarePosition pos, FittedTemplate fitted)
			{
				var colour = ColourAt(pos);
				var squares = fitted.template.positions.Select(p => pos + p - fitted.offsetPosition).ToList();
				// The board can change between finding and applying, so every cell is checked
				// again, and one locked cell blocks the whole match.
				if (colour == DropType.None || squares.Any(p => BoardManager.Instance.IsLocked(p) || ColourAt(p) != colour))
					return false;

				squares.ForEach(DropManager.Instance.DestroyDrop);
				if (fitted.template.powerUp != PowerUpType.None)
				{
					StateManager.Instance.RegisterOrangeEventMerge(pos, fitted.template.GetPowerUpType());
					DropManager.Instance.CreatePowerUp(pos, fitted.template.powerUp, false, () => { }, () => { });
				}
				// pos now holds the power-up, so gravity treats it as a container that can fall,
				// not as a hole to refill.
				squares.ForEach(GravityManager.Instance.CheckSquareGravity);
				return true;
			}

			public bool CheckLocalMatch(SquarePosition pos)
			{
				var fitted = FindFittedTemplate(pos);
				return fitted != null && ApplyMatch(pos, fitted);
			}

			private static DropType ColourAt(SquarePosition pos) =>
				pos.squareModel.HasDrop() && pos.squareModel.container.drop.type <= DropType.Yellow ? pos.squareModel.container.drop.type : DropType.None;

			private static Template Line(int length, int col, int row, PowerUpType powerUp) => new Template
			{
				positions = Enumerable.Range(0, length).Select(i => SquarePosition.New(i * col, i * row)).ToArray(),
				powerUp = powerUp
			};
		}
	}
