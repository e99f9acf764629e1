	/*
	 * Match shapes as cell offsets with their power-up, and fits naming the cell placed on a
	 * square.
	 */
	namespace Match3
	{
		public class Template
		{
			public SquarePosition[] positions;
			public PowerUpType powerUp;

			public PowerUpType GetPowerUpType() => powerUp;
		}

		public class FittedTemplate
		{
			public Template template;
			public SquarePosition offsetPosition;
		}
	}
