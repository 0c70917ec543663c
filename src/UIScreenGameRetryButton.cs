/*
 * Shows the retry button only after a level ends without the model marking it finished; show and
 * start both route to OnLevelShow and hide it, and a click hides it and re-shows the same level
 * with true.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIScreenGameRetryButton : ViewBehaviour
{

	// Use this for initialization
	void Start()
	{
		SetActive(false);
		_viewModel.ActionLevelShow += OnLevelShow;
		_viewModel.ActionLevelStart += OnLevelShow;
		_viewModel.ActionLevelFinished += OnLevelFinished;
	}

	private void OnLevelShow()
	{
		SetActive(false);
	}
	private void OnLevelFinished()
	{
		if (!_model.GameModel.GetLevel(_viewModel.LevelId).IsFinished)
			SetActive(true);
	}

	public void OnClick()
	{
		SetActive(false);
		_viewModel.ShowLevel(_viewModel.LevelId, true);
	}
}
