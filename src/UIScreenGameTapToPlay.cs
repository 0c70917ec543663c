/*
 * Shows a pulsing tap-to-play prompt when a level above 0 is loaded, not playing and not finished,
 * and hides it otherwise or when play starts. Refresh runs on show, close, finish, retry-video
 * changes and any ad load. It first stops the icon pulse and restores the icon's base scale. The
 * video-ad icon appears only when a retry needs a video and a rewarded or interstitial ad is
 * loaded.
 */
using DG.Tweening;
using Belvolix;
using Belvolix.Core;
using Belvolix.MakeShapes.ViewModel;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIScreenGameTapToPlay : ViewBehaviour
{
	public TextMeshProUGUI Price;
	public Image Icon;
	public GameObject VideoAdIcon;
	private Vector3 _baseScale;

	bool _showVideoIcon = false;

	void Start()
	{
		SetActive(false);

		_viewModel.ActionLevelShow += OnLevelShow;
		_viewModel.ActionLevelStart += OnLevelStart;
		_viewModel.ActionLevelFinished += OnLevelFinished;
		_viewModel.ActionLevelClosed += OnLevelClosed;
		_model.OnRetryVideoPlayedChanged += OnRetryVideoPlayedChanged;
		ExternalServices.AdMob.AnyVideoLoaded += OnAnyVideoLoaded;

		// Captured once, so each pulse runs between the authored scale and 1.3 times its x.
		_baseScale = Icon.transform.localScale;
		VideoAdIcon.SetActive(false);

		Refresh();
	}

	private void Refresh()
	{
		Icon.transform.DOKill(false);
		Icon.transform.localScale = _baseScale;
		var level = _model.GameModel.GetLevel(_viewModel.LevelId);
		_showVideoIcon = false;
		if (level != null && level.IsFinished)
		{
			SetActive(false);
			// This early return skips RefreshVideoIcon, so the ad icon keeps its previous state
			// while the whole prompt is hidden.
			return;
		}

		if (_viewModel.LevelId > 0 && !_viewModel.IsPlayingLevel())
		{
			SetActive(true);
			TweenFactory.Pulse(Icon.gameObject, _baseScale.x, _baseScale.x * 1.3f, 0.5f);
			_showVideoIcon = _model.GameModel.IsVideoAdRequiredForRetry;
		}
		else
		{
			SetActive(false);
		}
		RefreshVideoIcon();
	}

	private void RefreshVideoIcon()
	{
		VideoAdIcon.gameObject.SetActive(false);
		if (_showVideoIcon)
		{
			if (ExternalServices.AdMob.RewardedAdController.IsLoaded || ExternalServices.AdMob.InterstitialAdController.IsLoaded)
			{
				VideoAdIcon.gameObject.SetActive(true);
			}
		}
	}

	private void RefreshPrice()
	{
	}

	private void OnLevelShow()
	{
		Refresh();
	}
	private void OnLevelStart()
	{
		SetActive(false);
	}
	private void OnLevelClosed()
	{
		Refresh();
	}
	private void OnLevelFinished()
	{
		Refresh();
	}
	private void OnAnyVideoLoaded()
	{
		Refresh();
	}

	private void OnRetryVideoPlayedChanged()
	{
		Refresh();
	}
}
