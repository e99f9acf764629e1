	/*
	 * Handles player input on the match-3 board: click selection, swapping two adjacent squares,
	 * double-click power-up activation, and the delayed power-up that follows a rainbow swap.
	 * OnClick either selects a swapable square, showing an indicator that hides itself after a
	 * timeout, or sends an orthogonally adjacent second click to OnSwap as a direction. OnSwap
	 * runs the same input gates, then either plays a power-up combo or starts a swap animation.
	 * The swap's completion callback uses match results that are computed after the swap is
	 * started. A rainbow swap stores its target square and template in fields, and
	 * OnRainbowAnimationEnd later reads and clears them.
	 */
	using System;
	using System.Collections;
	using UnityEngine;

	namespace Match3
	{
		public class PlayerControlManager : MonoBehaviour
		{
			public static PlayerControlManager Instance;

			public Animator selectionIndicator;
			/// <summary>
			/// Seconds a selection stays visible before SelectionTimeout hides it.
			/// </summary>
			private float timeout = 4f;

			/// <summary>
			/// ShowIndicator sets this and HideIndicator clears it, so it stays in step with
			/// whether the indicator object is active.
			/// </summary>
			private bool isSelected;
			private SquarePosition selectedPosition;
			private Coroutine selectionTimeoutCoroutine;
			/// <summary>
			/// Set by the swap callback when a rainbow is fired at a square whose match template
			/// was found; consumed and cleared in OnRainbowAnimationEnd.
			/// </summary>
			private SquarePosition rainbowCasePosition;
			private FittedTemplate rainbowCaseTemplate;

			private void Awake()
			{
				Instance = this;
				// Starts with the indicator inactive and no selection.
				HideIndicator();
			}

			public void Init()
			{
				HideIndicator();
			}

			public void OnClick(SquarePosition pos)
			{
				// Clicks are ignored unless the action mode is Click, user actions are unlocked,
				// moves remain, targets are not yet complete, and neither hammer booster is
				// selected; OnSwap repeats the same gate.
				if (DebugManager.Instance.actionMode != ACTION_MODE_TYPE.Click ||
				    StateManager.Instance.IsUserActionsLocked()
				    || !LimitManager.Instance.CanMove() || TargetManager.Instance.AreTargetsCompleteWithCommits()
				    || BoosterManager.Instance.IsHammerSelected()
				    || BoosterManager.Instance.IsRainbowHammerSelected())
					return;

				if (BoardManager.Instance.ValidatePosition(pos))
				{
					//check sibling squares, maybe we want to make a swap
					if (isSelected)
					{
						if (SquarePosition.Contains(pos.col - selectedPosition.col, pos.row - selectedPosition.row))
						{
							SquarePosition dir = SquarePosition.New(pos.col - selectedPosition.col, pos.row - selectedPosition.row);
							// Only a Manhattan distance of 1 counts as a swap: a selection at
							// (3,4) and a click at (3,5) give dir (0,1) and a swap, while a click
							// at (4,5) gives (1,1), sum 2, and falls through to select the clicked
							// square instead.
							if (Math.Abs(dir.col) + Math.Abs(dir.row) == 1)
							{
								HideIndicator();
								OnSwap(selectedPosition, dir);
								return;
							}
						}
					}

					// Without a tutorial any square may be selected; with one, the tutorial must
					// allow clicking this position.
					bool isSelectionAllowed = !Match3TutorialManager.Instance.HasTutorial() ||
					                          Match3TutorialManager.Instance.IsClickActionAllowed(pos);
					if (pos.squareModel.IsSwapable() && isSelectionAllowed)
					{
						//select new square
						ShowIndicator();
						// The old timeout is stopped so that the new selection gets the full
						// timeout.
						CancelSelectionTimeoutCoroutine();
						selectionTimeoutCoroutine = StartCoroutine(SelectionTimeout());

						selectionIndicator.transform.position = BoardManager.Instance.SquarePositionToRealGlobalPosition(pos);
						selectedPosition = pos;
					}
				}
			}

			public void CancelSelection()
			{
				HideIndicator();
			}

			private IEnumerator SelectionTimeout()
			{
				yield return new WaitForSeconds(timeout);
				HideIndicator();
			}

			private void CancelSelectionTimeoutCoroutine()
			{
				if (selectionTimeoutCoroutine != null)
					StopCoroutine(selectionTimeoutCoroutine);
			}

			private void ShowIndicator()
			{
				selectionIndicator.gameObject.SetActive(true);
				// Restarts the Show state from normalized time 0, and Update(0) evaluates that
				// first frame at once, so a reused indicator does not show its previous pose.
				selectionIndicator.Play("Show", -1, 0);
				selectionIndicator.Update(0);
				isSelected = true;
			}

			private void HideIndicator()
			{
				selectionIndicator.gameObject.SetActive(false);
				isSelected = false;
				// Because hiding also stops the pending timeout, every path that clears the
				// selection leaves no timer running.
				CancelSelectionTimeoutCoroutine();
			}

			public void OnDoubleClick(SquarePosition pos)
			{
				// Unlike OnClick and OnSwap, this does not check the action mode.
				if (StateManager.Instance.IsUserActionsLocked())
					return;

				if (BoardManager.Instance.ValidatePosition(pos) && LimitManager.Instance.CanMove()
				                                                && !TargetManager.Instance.AreTargetsCompleteWithCommits()
				                                                && !BoosterManager.Instance.IsHammerSelected()
				                                                && !BoosterManager.Instance.IsRainbowHammerSelected()
				                                                && !BoardManager.Instance.IsLocked(pos))
				{
					if (!Match3TutorialManager.Instance.IsDoubleClickActionAllowed(pos))
					{
						return;
					}
					// UsePowerUp runs only for a power-up square with no obstacle, and the move is
					// counted only when it returns true.
					if (PowerUpManager.Instance.IsPowerUp(pos) && !pos.squareModel.HasObstacle()
					                                           && PowerUpManager.Instance.UsePowerUp(pos))
					{
						HideIndicator();

						LimitManager.Instance.TriggerMove();

						HintManager.Instance.Reset();

						Match3TutorialManager.Instance.SendBoardDoubleClickAction();
					}
				}
			}


			public void OnSwap(SquarePosition currentPos, SquarePosition directionPos)
			{
				if (DebugManager.Instance.actionMode != ACTION_MODE_TYPE.Click ||
				    StateManager.Instance.IsUserActionsLocked()
				    || !LimitManager.Instance.CanMove() || TargetManager.Instance.AreTargetsCompleteWithCommits()
				    || BoosterManager.Instance.IsHammerSelected()
				    || BoosterManager.Instance.IsRainbowHammerSelected())
					return;

				SquarePosition swapPos = currentPos + directionPos;

				if (!Match3TutorialManager.Instance.IsSwapActionAllowed(currentPos, swapPos))
				{
					return;
				}

				// A wall between the two squares plays the refusal animation and consumes no move.
				if (WallManager.Instance.IsWallBlockingBetween(currentPos, swapPos))
				{
					ContainerManager.Instance.SwapUnavailable(currentPos, swapPos, () => { });
					return;
				}

				SquareModel currentModel = currentPos.squareModel,
					swapModel = swapPos.squareModel;

				// If the target square is empty and SearchTopSquare returns true, the swap is
				// abandoned before the selection is hidden.
				if (swapModel.IsEmpty())
				{
					if (GravityManager.Instance.SearchTopSquare(swapPos))
						return;
				}

				HideIndicator();

				if (currentModel.IsSwapable() && swapModel.IsSwapable() && BoardManager.Instance.ValidatePosition(currentPos) &&
				    BoardManager.Instance.ValidatePosition(swapPos))
				{
					if (!BoardManager.Instance.IsLocked(currentPos) && !BoardManager.Instance.IsLocked(swapPos) &&
					    GravityManager.Instance.IsStable(currentPos) && GravityManager.Instance.IsStable(swapPos) &&
					    swapModel.type != SquareType.Empty && ContainerManager.Instance.HasContainerAt(currentPos))
					{
						// Unlocked inside the combo paths or right after the normal swap starts.
						StateManager.Instance.LockUserActions();

						var currentType = currentModel.HasDrop() ? currentModel.container.drop.type : DropType.None;
						var swapType = swapModel.HasDrop() ? swapModel.container.drop.type : DropType.None;

						var isCurrentPowerUp = PowerUpManager.Instance.IsPowerUp(currentPos);
						var isSwapPowerUp = PowerUpManager.Instance.IsPowerUp(swapPos);

						if (isCurrentPowerUp && isSwapPowerUp)
						{
							// Carpet spreads from currentPos onto swapPos if currentPos has one; a
							// double rainbow also spreads it the other way.
							CreateCarpetForSwap(currentPos, swapPos);

							// Two rainbows use the combo at once without the SwapCombo animation
							// and report the achievement.
							if (currentType == DropType.Rainbow && swapType == DropType.Rainbow)
							{
								CreateCarpetForSwap(swapPos, currentPos);

								HintManager.Instance.Reset();
								StateManager.Instance.UnlockUserActions();

								PowerUpManager.Instance.UseCombo(currentPos, swapPos);

								LimitManager.Instance.TriggerMove();

								Match3TutorialManager.Instance.SendBoardSwapAction();
								if (ServiceProvider.Instance.SocialPlatformAchievementsManager != null)
									ServiceProvider.Instance.SocialPlatformAchievementsManager.ReportProgress(
										SocialPlatformAchievementConstants.MATCH3_RAINBOW_RAINBOW_COMBO, 100d);

								return;
							}

							ContainerManager.Instance.SwapCombo(currentPos, swapPos, () =>
							{
								HintManager.Instance.Reset();
								StateManager.Instance.UnlockUserActions();

								PowerUpManager.Instance.UseCombo(currentPos, swapPos);

								LimitManager.Instance.TriggerMove();

								Match3TutorialManager.Instance.SendBoardSwapAction();
							});
						}
						else
						{
							// The Swap callback below captures these locals, but they are assigned
							// only after Swap is called, so the callback depends on that
							// assignment having happened first.
							var isCurrentRainbow = false;
							var isSwapRainbow = false;
							var currentPosRainbowAllow = false;
							var swapPosRainbowAllow = false;
							FittedTemplate currentPosMatchResult = null;
							FittedTemplate swapPosMatchResult = null;
							var swapMatch = false;

							HintManager.Instance.Reset();

							ContainerManager.Instance.Swap(currentPos, swapPos, () =>
							{
								// Releases the locks taken under the "Swap" key at the end of this
								// branch.
								BoardManager.Instance.UnlockSquare(currentPos, currentPos + "Swap");
								BoardManager.Instance.UnlockSquare(swapPos, swapPos + "Swap");

								// isCurrentRainbow means the rainbow drop from swapPos is now at
								// currentPos, so it is fired with currentType, the type of the
								// drop it traded places with; swapPos and its template are kept
								// for OnRainbowAnimationEnd.
								if (isCurrentRainbow && !isSwapPowerUp && currentPosRainbowAllow && swapPosMatchResult != null)
								{
									PowerUpManager.Instance.UsePowerUp(currentPos, currentType); // rainbow drop case
									rainbowCasePosition = swapPos;
									rainbowCaseTemplate = swapPosMatchResult;
								}
								else if (isSwapRainbow && !isCurrentPowerUp && swapPosRainbowAllow &&
								         currentPosMatchResult != null)
								{
									PowerUpManager.Instance.UsePowerUp(swapPos, swapType); // rainbow drop case
									rainbowCasePosition = currentPos;
									rainbowCaseTemplate = currentPosMatchResult;
								}
								else
								{
									// A single power-up swapped with a plain drop fires, and
									// gravity is checked on the other square.
									if (isCurrentPowerUp && currentPosRainbowAllow)
									{
										PowerUpManager.Instance.UsePowerUp(currentPos, currentType);
										GravityManager.Instance.CheckSquareGravity(swapPos);
									}
									else if (isSwapPowerUp && swapPosRainbowAllow)
									{
										PowerUpManager.Instance.UsePowerUp(swapPos, swapType);
										GravityManager.Instance.CheckSquareGravity(currentPos);
									}
									else if (!swapMatch)
									{
										// With no power-up and no match, the swap is reversed.
										UndoSwap(swapPos, currentPos);
									}

									var isFirstMatchApplied = false;
									var isSecondMatchApplied = false;

									// The square with the smaller row has its match applied first.
									if (currentPos.row < swapPos.row)
									{
										if (currentPosMatchResult != null)
										{
											isFirstMatchApplied = MatchManager.Instance.ApplyMatch(currentPos, currentPosMatchResult);
										}

										if (swapPosMatchResult != null)
										{
											isSecondMatchApplied = MatchManager.Instance.ApplyMatch(swapPos, swapPosMatchResult);
										}
									}
									else
									{
										if (swapPosMatchResult != null)
										{
											isSecondMatchApplied = MatchManager.Instance.ApplyMatch(swapPos, swapPosMatchResult);
										}

										if (currentPosMatchResult != null)
										{
											isFirstMatchApplied = MatchManager.Instance.ApplyMatch(currentPos, currentPosMatchResult);
										}
									}

									// Matches were found but none applied, so the swap is undone
									// and swapMatch is cleared, which keeps the move from being
									// counted below.
									if (swapMatch && !isFirstMatchApplied && !isSecondMatchApplied && !isSwapPowerUp && !isCurrentPowerUp)
									{
										UndoSwap(swapPos, currentPos);
										swapMatch = false;
									}
								}

								if (swapMatch || (isCurrentPowerUp && currentPosRainbowAllow) ||
								    (isSwapPowerUp && swapPosRainbowAllow))
								{
									GravityManager.Instance.CheckExitPoint(currentPos);
									GravityManager.Instance.CheckExitPoint(swapPos);

									// Squares consumed by a match or a power-up are skipped here;
									// only the others are checked for gravity.
									if (currentPosMatchResult == null && !isCurrentPowerUp)
									{
										GravityManager.Instance.CheckSquareGravity(currentPos);
									}

									if (swapPosMatchResult == null && !isSwapPowerUp)
									{
										GravityManager.Instance.CheckSquareGravity(swapPos);
									}

									LimitManager.Instance.TriggerMove();

									Match3TutorialManager.Instance.SendBoardSwapAction();
								}
							});

							// User actions unlock right away, while the two squares stay locked by
							// LockSquare below until the callback runs.
							StateManager.Instance.UnlockUserActions();

							isCurrentPowerUp = PowerUpManager.Instance.IsPowerUp(currentPos);
							isSwapPowerUp = PowerUpManager.Instance.IsPowerUp(swapPos);
							// Cross-assigned because the drops trade places: the drop that was at
							// swapPos (swapType) now sits at currentPos.
							isCurrentRainbow = swapType == DropType.Rainbow;
							isSwapRainbow = currentType == DropType.Rainbow;

							// True unless a rainbow is arriving at currentPos from a square whose
							// prior obstacle or drop does not allow rainbow selection.
							currentPosRainbowAllow = swapType != DropType.Rainbow ||
							                         ((!swapModel.HasObstacle() ||
							                           ObstacleManager.Instance
								                           .GetPriorObstacle(swapModel.pos)
								                           .allowRainbowSelection) &&
							                          (!swapModel.HasDrop() || swapModel.container.drop.allowRainbowSelection));

							swapPosRainbowAllow = currentType != DropType.Rainbow ||
							                      ((!currentModel.HasObstacle() ||
							                        ObstacleManager.Instance
								                        .GetPriorObstacle(currentModel.pos)
								                        .allowRainbowSelection) &&
							                       (!currentModel.HasDrop() || currentModel.container.drop.allowRainbowSelection));

							// Match templates are searched only for squares that are not
							// power-ups.
							if (!isCurrentPowerUp)
							{
								currentPosMatchResult = MatchManager.Instance.FindFittedTemplate(currentPos);
							}

							if (!isSwapPowerUp)
							{
								swapPosMatchResult = MatchManager.Instance.FindFittedTemplate(swapPos);
							}

							swapMatch = (currentPosMatchResult != null || swapPosMatchResult != null);

							// Carpet spreads in the same order of cases as the callback, so carpet
							// follows the square that acts.
							if (isCurrentRainbow && !isSwapPowerUp && currentPosRainbowAllow && swapPosMatchResult != null)
							{
								CreateCarpetForSwap(currentPos, swapPos);
							}
							else if (isSwapRainbow && !isCurrentPowerUp && swapPosRainbowAllow && currentPosMatchResult != null)
							{
								CreateCarpetForSwap(swapPos, currentPos);
							}
							else if (isCurrentPowerUp && currentPosRainbowAllow)
							{
								CreateCarpetForSwap(swapPos, currentPos);
							}
							else if (isSwapPowerUp && swapPosRainbowAllow)
							{
								CreateCarpetForSwap(currentPos, swapPos);
							}

							// Both squares are locked under the key position + "Swap" until the
							// Swap callback unlocks them.
							BoardManager.Instance.LockSquare(currentPos, currentPos + "Swap");
							BoardManager.Instance.LockSquare(swapPos, swapPos + "Swap");
						}
					}
				}
				else if (currentModel.IsSwapable() && !swapModel.IsSwapable() && !BoardManager.Instance.IsLocked(currentPos))
				{
					// Swapping into a square that cannot be swapped plays the refusal animation.
					ContainerManager.Instance.SwapUnavailable(currentPos, swapPos, () => { });
				}
			}

			private void UndoSwap(SquarePosition swapPos, SquarePosition currentPos)
			{
				ContainerManager.Instance.UndoSwap(swapPos, currentPos, () =>
				{
					// After the reversal, a square that does not form a local match gets a gravity
					// check.
					if (!MatchManager.Instance.CheckLocalMatch(swapPos))
					{
						GravityManager.Instance.CheckSquareGravity(swapPos);
					}

					if (!MatchManager.Instance.CheckLocalMatch(currentPos))
					{
						GravityManager.Instance.CheckSquareGravity(currentPos);
					}
				});
			}

			public void OnRainbowAnimationEnd()
			{
				// Only a template that yields a power-up schedules creation; the template is
				// cleared either way, so each rainbow case is used once.
				if (rainbowCaseTemplate != null && rainbowCaseTemplate.template.powerUp != PowerUpType.None)
				{
					StartCoroutine(WaitAndCreatePowerup(rainbowCasePosition, rainbowCaseTemplate));
				}

				rainbowCaseTemplate = null;
			}

			private IEnumerator WaitAndCreatePowerup(SquarePosition position, FittedTemplate fittedTemplate)
			{
				// The square stays locked under its own key during the 0.275 second wait, then
				// unlocks before the power-up is created.
				BoardManager.Instance.LockSquare(position, "RainbowCaseSwapCreate");

				yield return new WaitForSeconds(0.275f);

				BoardManager.Instance.UnlockSquare(position, "RainbowCaseSwapCreate");

				StateManager.Instance.RegisterOrangeEventMerge(position, fittedTemplate.template.GetPowerUpType());

				DropManager.Instance.CreatePowerUp(position, fittedTemplate.template.powerUp, true, () =>
				{
					GravityManager.Instance.CheckSquareGravity(position);
				}, () => { });

				foreach (SquarePosition templatePos in fittedTemplate.template.positions)
				{
					// Template positions are relative, so each one is shifted by position minus
					// offsetPosition: position (5,5), offset (1,0) and template point (0,0) give
					// (4,5).
					SquarePosition squarePos = position + templatePos - fittedTemplate.offsetPosition;
					BoardManager.Instance.AnimateSquareView(squarePos);
				}
			}

			public void CreateCarpetForSwap(SquarePosition sourcePosition, SquarePosition position)
			{
				if (CarpetManager.Instance.HasCarpet(sourcePosition))
				{
					CarpetManager.Instance.CreateCarpetImmediate(position);
				}
			}

			public void Clear()
			{
			}
		}
	}
