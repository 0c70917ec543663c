/*
 * Shows the close button when the shown level is above 1 or already finished, hides it when play
 * starts and shows it again on finish; clicking returns to the main UI.
 */
using UnityEngine;
using DG.Tweening;
using Belvolix.Core;

public class UIScreenGameCloseButton : ViewBehaviour
{

	// Use this for initialization
	void Start()
	{
		_viewModel.ActionLevelShow += OnLevelShow;
		_viewModel.ActionLevelStart += OnLevelStart;
		_viewModel.ActionLevelFinished += OnLevelFinished;

		// Applies the show rules once for whatever level is loaded when the component starts.
		OnLevelShow();
	}

	private void OnLevelStart()
	{
		SetActive(false);
	}
	private void OnLevelShow()
	{
		var level = _model.GameModel.GetLevel(_viewModel.LevelId);

		if (_viewModel.LevelId > 1 || (level != null && level.IsFinished))
		{
			SetActive(true);
		}
		else
		{
			SetActive(false);
		}
	}

	private void OnLevelFinished()
	{
		SetActive(true);
	}

	public void OnClick()
	{
		_viewModel.UI.ShowMain();
	}
}
