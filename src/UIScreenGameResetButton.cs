/*
 * Shows the reset button only while a level is played: it is hidden at start, on show and on
 * finish, and shown on level start when a level behaviour exists. A click restarts only a
 * manual-game controller, passing false to ResetCurrentGame.
 */
using Belvolix.MakeShapes.ViewModel;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIScreenGameResetButton : ViewBehaviour
{

	// Use this for initialization
	void Start()
	{
		SetActive(false);
		_viewModel.ActionLevelShow += OnLevelShow;
		_viewModel.ActionLevelStart += OnLevelStart;
		_viewModel.ActionLevelFinished += OnLevelFinished;
	}

	private void OnLevelShow()
	{
		SetActive(false);
	}
	private void OnLevelStart()
	{
		if (_viewModel.LevelBehaviour)
		{
			SetActive(true);
		}
	}

	private void OnLevelFinished()
	{
		SetActive(false);
	}

	public void OnClick()
	{
		var controller = _viewModel.LevelBehaviour.GetController();
		if (controller is LevelControllerManualGame)
		{
			(controller as LevelControllerManualGame).ResetCurrentGame(false);
		}

	}
}
