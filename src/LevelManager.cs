	/*
	 * Starts a level by passing it to each manager in turn, then starting the hint timer. Every
	 * manager's Instance must already be set, so the scene has to be active first.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class LevelManager : MonoBehaviour
		{
			public static LevelManager Instance;

			private void Awake()
			{
				Instance = this;
			}

			public void StartLevel(LevelData level)
			{
				BoardManager.Instance.Init(level);
				LimitManager.Instance.Init(level);
				TargetManager.Instance.Init(level);
				Match3TutorialManager.Instance.Init(level);
				CarpetManager.Instance.Init(level);
				PoolManager.Instance.InitPool(level);
				PlayerControlManager.Instance.Init();
				HintManager.Instance.Reset();
			}
		}
	}
