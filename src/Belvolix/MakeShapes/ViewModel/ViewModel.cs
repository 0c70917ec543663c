using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;

namespace Belvolix.MakeShapes.ViewModel
{
	/// <summary>
	/// Links the model to the scene: opens and closes levels, reports the running attempt, and
	/// holds the events the screens subscribe to and the controllers raise.
	/// </summary>
	public class ViewModel
	{
		public const int SCREEN_REF_WIDTH = 1080;
		public const int SCREEN_REF_HEIGHT = 1920;

		public static int SCREEN_WIDTH
		{
			get
			{
				return Screen.width;
			}
		}

		public static int SCREEN_HEIGHT
		{
			get
			{
				return Screen.height;
			}
		}

		public int LevelId;
		public LevelBehaviour LevelBehaviour;
		public UIManager UI;
		public List<int> PendingVisualLevelUnlocks = new List<int>();

		public Action ActionLevelShow;
		public Action ActionLevelStart;
		public Action ActionLevelTap;
		public Action ActionLevelFinished;
		public Action ActionLevelClosed;
		public Action ActionLevelAutoplayContourLoop;
		public Action ActionNewLevelUnlocked;
		public Action ActionTutorialStart;
		public Action ActionTutorialTapStart;
		public Action ActionTutorialTapEnd;
		public Action ActionTutorialTapMiss;
		public Action ActionTutorialEnd;

		private List<int> _lockedLevels = new List<int>();

		public ViewModel(LevelBehaviour levelBehaviour, UIManager ui)
		{
			LevelBehaviour = levelBehaviour;
			UI = ui;

			RememberLockedLevels();
			MainApp.Model.OnStarsIncreased += OnStarsIncreased;
		}

		/// <summary>
		/// fromStart (the retry button) opens the level for a new manual attempt even when its best
		/// attempt could be replayed.
		/// </summary>
		public void ShowLevel(int levelId, bool fromStart)
		{
			LevelId = levelId;
			UI.ShowGame();

			LevelBehaviour.LevelViewData = LevelViewData.CreateFromDefinition(levelId, MainApp.Definitions, LevelBehaviour.LevelViewData);
			LevelBehaviour.Prepare();

			if (!fromStart && MainApp.Model.GameModel.CanAutoplay(levelId))
			{
				LevelBehaviour.AddController<LevelControllerAuto>();
			}
			else
			{
				LevelBehaviour.AddController<LevelControllerManualGame>();
			}

			if (ActionLevelShow != null)
			{
				ActionLevelShow();
			}
		}

		public void CloseLevel()
		{
			LevelBehaviour.Hide();
			LevelId = 0;
			// After a restart of the model the locks start over, so they are read again here.
			RememberLockedLevels();

			if (ActionLevelClosed != null)
			{
				ActionLevelClosed();
			}
		}

		public LevelViewStateEnum LevelState()
		{
			var controller = LevelBehaviour.GetController();

			if (controller == null)
			{
				return LevelViewStateEnum.None;
			}

			// A replay waits for a tap just like a manual level that has not started.
			var manual = controller as LevelControllerManual;
			if (manual == null || manual.LevelState == LevelControllerManual.LevelStateEnum.Ready)
			{
				return LevelViewStateEnum.Ready;
			}

			return LevelViewStateEnum.Playing;
		}

		public bool IsPlayingLevel()
		{
			return LevelState() == LevelViewStateEnum.Playing;
		}

		public float GetScore()
		{
			var manual = LevelBehaviour.GetController() as LevelControllerManual;
			return manual != null ? manual.LevelProgressData.Score : 0f;
		}

		public void ShowInsufficientStarsAnimation()
		{
			var label = UI.TotalStars;
			label.transform.DOKill();
			label.transform.localScale = Vector3.one;
			label.transform.DOShakeScale(0.5f, 0.3f, 10, 90, true);
			TweenFactory.Tint(label, Color.red, 0.25f, 2);
		}

		/// <summary>
		/// One decimal at most and a thousands suffix, e.g. 1500 gives "1.5K" and 33.333 gives "33.3".
		/// </summary>
		public static string FormatNew(double value)
		{
			string[] suffixes = { "", "K", "M", "B", "T" };
			int index = 0;

			while (Math.Abs(value) >= 1000 && index < suffixes.Length - 1)
			{
				value /= 1000;
				index++;
			}

			return value.ToString("0.#", CultureInfo.InvariantCulture) + suffixes[index];
		}

		private void RememberLockedLevels()
		{
			_lockedLevels.Clear();

			foreach (var level in MainApp.Definitions.Levels)
			{
				if (MainApp.Model.GameModel.IsLevelLocked(level.id))
				{
					_lockedLevels.Add(level.id);
				}
			}
		}

		private void OnStarsIncreased()
		{
			var previouslyLocked = new List<int>(_lockedLevels);
			RememberLockedLevels();

			var unlocked = false;
			foreach (var levelId in previouslyLocked)
			{
				if (!_lockedLevels.Contains(levelId) && !PendingVisualLevelUnlocks.Contains(levelId))
				{
					PendingVisualLevelUnlocks.Add(levelId);
					unlocked = true;
				}
			}

			UI.ShowTotalStars();

			if (unlocked && ActionNewLevelUnlocked != null)
			{
				ActionNewLevelUnlocked();
			}
		}
	}
}
