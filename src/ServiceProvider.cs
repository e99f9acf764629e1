	/*
	 * Gives access to an achievements reporter, made in Awake, that passes progress for an id to
	 * Unity's Social API and ignores the result. The constant is the id for the combo of two
	 * rainbows.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class ServiceProvider : MonoBehaviour
		{
			public static ServiceProvider Instance;

			public SocialPlatformAchievementsManager SocialPlatformAchievementsManager;

			private void Awake()
			{
				Instance = this;
				SocialPlatformAchievementsManager = new SocialPlatformAchievementsManager();
			}
		}

		public class SocialPlatformAchievementsManager
		{
			public void ReportProgress(string id, double progress) => Social.ReportProgress(id, progress, success => { });
		}

		public static class SocialPlatformAchievementConstants
		{
			public const string MATCH3_RAINBOW_RAINBOW_COMBO = "match3_rainbow_rainbow_combo";
		}
	}
