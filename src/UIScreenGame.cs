/*
 * Drives the overlays of the in-game screen. Start subscribes to the view model's level and
 * tutorial events, and the handlers show or hide the tutorial prompts. Each autoplay loop floats a
 * coin-reward label, and a finished level gets a text-and-confetti celebration. Taps enter through
 * OnTap, which checks the click gate, the level's finished flag and the level view state.
 * ProcessTap then either forwards the tap to the level controller or, when a retry needs a video
 * ad and an interstitial is loaded, plays the ad first. _canClick drops for half a second after
 * each level finish, and _lockButton blocks taps while that ad plays.
 */
using System;
using System.Collections.Generic;
using Belvolix;
using Belvolix.Core;
using Belvolix.MakeShapes.ViewModel;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UIScreenGame : ViewBehaviour
{

	public GameObject AutoplayCoinsPrefab;

	public Transform AutoplayCoinsHolder;

	public Image CoinsIcon;

	public RectTransform TutorialTop;
	public RectTransform TutorialBottom;
	public TextMeshProUGUI TutorialWait;
	public GameObject TutorialTapNow;
	public GameObject TutorialTutorialText;
	public GameObject TextAwesome;
	public ParticleSystem AwesomeParticlePrefab;

	public GameObject LangButton;

	/// <summary>
	/// OnTap ignores taps while this is false; it is set true in Start and again 0.5 s after each
	/// level finish.
	/// </summary>
	private bool _canClick = false;
	private bool _tutorialFirstLoopFinished = false;
	/// <summary>
	/// Confetti copies spawned by PlayAwesomeAnimation, created lazily on first use; HideScreen
	/// destroys and clears them, which also voids any PlayConfetti call still waiting on a delay.
	/// </summary>
	private List<ParticleSystem> _particles;
	/// <summary>
	/// Set while the retry interstitial plays so ProcessTap ignores taps; cleared by the ad
	/// callback or by the next OnLevelShow.
	/// </summary>
	private bool _lockButton = false;

	// Use this for initialization
	void Start()
	{
		_canClick = true;

		_viewModel.ActionLevelAutoplayContourLoop += OnActionLevelAutoplayContourLoop;
		_viewModel.ActionLevelFinished += OnLevelFinished;
		_viewModel.ActionLevelShow += OnLevelShow;
		_viewModel.ActionLevelStart += OnLevelStart;
		_viewModel.ActionTutorialStart += OnTutorialStart;
		_viewModel.ActionTutorialTapStart += OnTutorialTapStart;
		_viewModel.ActionTutorialTapEnd += OnTutorialTapEnd;
		_viewModel.ActionTutorialTapMiss += OnTutorialTapMiss;
		_viewModel.ActionTutorialEnd += OnTutorialEnd;

		TutorialTop.gameObject.SetActive(false);
		TutorialBottom.gameObject.SetActive(false);
		TutorialWait.gameObject.SetActive(false);
		TutorialTapNow.gameObject.SetActive(false);
		TutorialTutorialText.SetActive(false);

		TextAwesome.SetActive(false);
	}

	private void OnLevelStart()
	{
	}

	private void OnLevelShow()
	{
		_lockButton = false;
		TextAwesome.SetActive(false);
	}

	private void OnTutorialTapMiss()
	{
		// Converts the mouse to viewport coordinates (0..1) and then to offsets from this rect's
		// centre, e.g. viewport (0.5, 0.5) on a 1080x1920 rect gives 0.5*1080-540 = 0 and
		// 0.5*1920-960 = 0; the label is then raised 100 units.
		var localMousePosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
		RectTransform localRect = GetComponent<RectTransform>();
		Vector2 pos = new Vector2(localMousePosition.x * localRect.rect.width - localRect.rect.width * 0.5f, localMousePosition.y * localRect.rect.height - localRect.rect.height * 0.5f);
		pos.y += 100;

		TutorialWait.gameObject.SetActive(true);
		// Both the move tween on the transform and the fade tween on the text from an earlier miss
		// are killed, so neither keeps acting on the label after it is repositioned and reset to
		// white.
		TutorialWait.transform.DOKill();
		TutorialWait.DOKill();
		TutorialWait.GetComponent<RectTransform>().anchoredPosition = pos;
		TutorialWait.color = Color.white;
		TutorialWait.transform.DOLocalMoveY(TutorialWait.transform.localPosition.y + 100, 0.5f);
		TutorialWait.DOFade(0f, 0.5f);
	}

	private void OnTutorialTapEnd()
	{
		TutorialTapNow.gameObject.SetActive(false);
		TutorialTapNow.gameObject.transform.DOKill();
	}
	private void OnTutorialTapStart()
	{
		TutorialTapNow.gameObject.SetActive(true);
		TweenFactory.Pulse(TutorialTapNow, 1f, 1.2f, 0.5f);
	}
	private void OnTutorialStart()
	{
		TutorialTutorialText.SetActive(true);
		TutorialTutorialText.transform.DOShakeScale(0.5f, 1f, 10, 90.0f, true);
		TutorialTapNow.gameObject.SetActive(false);
		TutorialTapNow.gameObject.transform.DOKill();
	}
	private void OnTutorialEnd()
	{
		TutorialTutorialText.SetActive(false);
		TutorialTapNow.gameObject.SetActive(false);
		TutorialTapNow.gameObject.transform.DOKill();
	}

	/// <summary>
	/// Shakes the text for 1 s and then fades it over 1 s, and spawns three confetti copies that
	/// DelayedCall fires at 0, 1 and 2 s.
	/// </summary>
	public void PlayAwesomeAnimation()
	{
		if (_particles == null)
		{
			_particles = new List<ParticleSystem>();
		}
		TextAwesome.GetComponent<TextMeshProUGUI>().color = Color.white;
		TextAwesome.gameObject.SetActive(true);
		TextAwesome.transform.DOShakeScale(1.0f, 1f, 10, 90.0f, true).OnComplete(() =>
		{
			TextAwesome.GetComponent<TextMeshProUGUI>().DOFade(0f, 1f);
		});
		for (int i = 0; i < 3; i++)
		{
			// Each copy is added to _particles before its delayed play so HideScreen can find and
			// destroy it.
			ParticleSystem particleSys = Instantiate(AwesomeParticlePrefab, AwesomeParticlePrefab.transform.parent);
			_particles.Add(particleSys);
			DelayedCall.To(() =>
			{
				PlayConfetti(particleSys);
			}, i * 1.0f);
		}
	}

	void PlayConfetti(ParticleSystem particleSystem)
	{
		// Skips systems HideScreen has already destroyed and removed before their delay ran out.
		if (!_particles.Contains(particleSystem))
		{
			return;
		}
		particleSystem.gameObject.SetActive(true);
		// Random world position in x -3..3 and y -2..5; the first child gets twice the random
		// 0.15–0.25 scale.
		particleSystem.transform.position = new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(-2f, 5f), 0);
		float scale = UnityEngine.Random.Range(0.15f, 0.25f);
		particleSystem.transform.localScale = Vector3.one * scale;
		particleSystem.transform.GetChild(0).localScale = Vector3.one * scale * 2;
		particleSystem.Play();
	}

	public void HideScreen()
	{
		TextAwesome.gameObject.SetActive(false);
		TextAwesome.transform.DOKill();
		if (_particles != null)
		{
			foreach (var particleSys in _particles)
			{
				Destroy(particleSys.gameObject);
			}
			_particles.Clear();
		}
	}

	private void OnActionLevelAutoplayContourLoop()
	{
		// The amount is the level's per-second reward times the configured loop duration, e.g. 2.5
		// per second over a 4 s loop shows "+" with FormatDouble(10). The label rises 100 units
		// and fades over that duration, and the fade, 0.01 s longer than the rise, destroys it on
		// completion.
		GameObject go = Instantiate(AutoplayCoinsPrefab, AutoplayCoinsHolder);
		float duration = _definitions.General.autoplay_loop_duration;

		double coinsReward = _model.GameModel.GetLevel(_viewModel.LevelId).CoinsRewardPerSecond * duration;
		go.GetComponentInChildren<TextMeshProUGUI>().text = "+" + FormatDouble(coinsReward);

		go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		go.GetComponent<RectTransform>().DOAnchorPosY(100, duration).SetEase(Ease.Linear);
		go.GetComponentInChildren<TextMeshProUGUI>().DOFade(0, duration + 0.01f).SetEase(Ease.Linear).OnComplete(() => 
		{
			Destroy(go);
		});
	}

	public void OnClose()
	{
		_viewModel.CloseLevel();
	}

	public void OnTap()
	{
		if (!_canClick)
			return;
		var level = _model.GameModel.GetLevel(_viewModel.LevelId);
		if (level != null && level.IsFinished)
			return;

		// In the Ready state a tap goes through only when the game model allows manual play; in
		// any other state it always reaches ProcessTap.
		if (_viewModel.LevelState() == LevelViewStateEnum.Ready)
		{
			var canPlay = _model.GameModel.CanManualPlay(_viewModel.LevelId);
			if (canPlay)
			{
				ProcessTap();
				return;
			}
		}
		else
		{
			ProcessTap();
		}
	}

	void ProcessTap()
	{
		if (_lockButton)
			return;


		// Outside a running level, when a retry needs a video ad and an interstitial is loaded,
		// the ad plays and the tap is not forwarded; its callback runs CommandRetryVideoPlayed
		// whatever status it gets. With no ad loaded the tap goes to the controller.
		if (!_viewModel.IsPlayingLevel() && _model.GameModel.IsVideoAdRequiredForRetry)
		{

			if (ExternalServices.AdMob.InterstitialAdController.IsLoaded)
			{
				_lockButton = true;
				MainApp.Instance.PlayInterstitialVideo("retry", (VideoAdStatus e) => {
					_lockButton = false;
					_model.CommandRetryVideoPlayed();
				});
				return;
			}
			
			_viewModel.LevelBehaviour.GetController().Tap();
		}
		else
		{
			_viewModel.LevelBehaviour.GetController().Tap();
		}
	}

	private void OnLevelFinished()
	{
		_canClick = false;
		DelayedCall.To(() =>
		{
			_canClick = true;
		}, 0.5f);

		// The celebration plays only when the model marks the level finished, not on every level
		// end.
		if (_model.GameModel.GetLevel(_viewModel.LevelId).IsFinished)
		{
			PlayAwesomeAnimation();
		}
	}
}
