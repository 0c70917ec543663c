/*
 * A slide-to-reset control that is shown on level start only past level 1 and hidden on show and
 * finish. Dragging turns the knob up to 90 degrees with the slider value. Releasing at 0.9 or more
 * resets a manual game, passing true.
 */
using Belvolix.MakeShapes.ViewModel;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIScreenGameResetButtonNew : ViewBehaviour
{
	public Slider Slider;
	public GameObject SliderKnob;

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
		if (_viewModel.LevelId > 1)
		{
			SetActive(true);
		}
	}

	private void OnLevelFinished()
	{
		SetActive(false);
	}

	public void OnSliderValueChaned()
	{
		SliderKnob.transform.eulerAngles = new Vector3(0f, 0f, 90 * Slider.value);
	}

	public void OnEndDrag()
	{
		if (Slider.value >= 0.9f)
		{
			var controller = _viewModel.LevelBehaviour.GetController();
			if (controller is LevelControllerManualGame)
			{
				(controller as LevelControllerManualGame).ResetCurrentGame(true);
			}
		}
		// The slider springs back to 0 in time proportional to the drag distance, e.g. 0.3 s from
		// 1.0 and 0.15 s from 0.5.
		Slider.DOValue(0f, 0.3f * Slider.value);
	}
}
