/*
 * Plays level-unlock animations on the main screen, half a second after the levels list is drawn
 * or when a new unlock is reported while shown. Pending unlocks are taken front first and removed
 * before each animation, which chains the next through its completion callback; ids with no list
 * entry are skipped at once.
 */
using Belvolix.Core;
using UnityEngine;

public class UIScreenMain : ViewBehaviour
{
	public enum LevelsSource
	{
		Def,
		LocalDef,
		Temp
	}

	public LevelsList LevelsList;

	public void ShowScreen()
	{
		_viewModel.ActionNewLevelUnlocked += OnActionNewLevelUnlocked;
	}

	public void HideScreen()
	{
		_viewModel.ActionNewLevelUnlocked -= OnActionNewLevelUnlocked;
	}

	private void OnActionNewLevelUnlocked()
	{
		ShowUnlockLevelsAnim();
	}

	public void ShowLevelsList()
	{
		LevelsList.DrawList();

		DelayedCall.To(() =>
		{
			ShowUnlockLevelsAnim();
		}, 0.5f);
	}

	

	private void ShowUnlockLevelsAnim()
	{
		if (_viewModel.PendingVisualLevelUnlocks.Count > 0)
		{
			var level = LevelsList.GetLevel(_viewModel.PendingVisualLevelUnlocks[0]);
			_viewModel.PendingVisualLevelUnlocks.RemoveAt(0);

			if (level == null)
			{
				ShowUnlockLevelsAnim();
				return;
			}

			level.DrawUnlockAnimation(ShowUnlockLevelsAnim);
		}
	}
}
