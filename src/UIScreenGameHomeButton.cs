/*
 * Controls the home button's visibility with the same level rules as the close button. After a
 * level finishes, it shakes a notify icon and pulses the button when the view model has pending
 * level-unlock animations. Each handler first kills the button's tweens and resets its scale to
 * one, so a pulse started on finish ends at the next show, start or click.
 */
using UnityEngine;
using DG.Tweening;
using Belvolix.Core;

public class UIScreenGameHomeButton : ViewBehaviour
{
	public GameObject NotifyIcon;
	public GameObject VideoAdIcon;

	// Use this for initialization
	void Start()
	{
		_viewModel.ActionLevelShow += OnLevelShow;
		_viewModel.ActionLevelStart += OnLevelStart;
		_viewModel.ActionLevelFinished += OnLevelFinished;

		NotifyIcon.SetActive(false);

		OnLevelShow();
	}

	private void OnLevelStart()
	{
		gameObject.transform.DOKill();
		gameObject.transform.localScale = Vector3.one;
		SetActive(false);
	}
	private void OnLevelShow()
	{
		gameObject.transform.DOKill();
		gameObject.transform.localScale = Vector3.one;
		NotifyIcon.SetActive(false);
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

		NotifyIcon.SetActive(false);
		gameObject.transform.DOKill();
		gameObject.transform.localScale = Vector3.one;
		// These pending unlocks are the list UIScreenMain consumes when it plays unlock
		// animations.
		if (_viewModel.PendingVisualLevelUnlocks.Count > 0)
		{
			NotifyIcon.SetActive(true);
			NotifyIcon.transform.DOKill();
			NotifyIcon.transform.DOShakeScale(0.5f, 1f, 10, 90.0f, true);
			TweenFactory.Pulse(gameObject, 1f, 1.2f, 1f);
		}
	}

	public void OnClick()
	{
		gameObject.transform.DOKill();
		gameObject.transform.localScale = Vector3.one;

		_viewModel.UI.ShowMain();
	}
}
