/*
 * Draws the level's score bar and star markers, refreshing on show, on start and after every tap.
 * RefreshProgressBar takes the live score while playing, or else the stored level score. It sizes
 * the foreground bar to that fraction of this widget's width, places three goal markers at the
 * definition's goal fractions and fills the collected-star slots. When a tap crosses a new goal
 * above the starting score, a particle burst plays and a star copy flies into its slot. On finish
 * the bar tints red for a loss, or green when the stored score beats the score at start.
 */
using DG.Tweening;
using Belvolix;
using Belvolix.Core;
using Belvolix.Model;
using Belvolix.MakeShapes.ViewModel;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIScreenGameScore : ViewBehaviour
{
	public TextMeshProUGUI ScoreText;

	public Transform ProgressBarBg;
	public Transform ProgressBarFg;

	public Transform Star1;
	public Transform Star2;
	public Transform Star3;

	public Transform Star1Full;
	public Transform Star2Full;
	public Transform Star3Full;

	public Transform Star1Empty;
	public Transform Star2Empty;
	public Transform Star3Empty;

	public Transform ScoreHolder;
	public Transform StarPrefab;

	public ParticleSystem ScoreAchievedParticle;

	public GameObject StarsCollected;
	public GameObject StarsCollected1;
	public GameObject StarsCollected2;
	public GameObject StarsCollected3;

	bool _isShow = false;
	/// <summary>
	/// Score seen by the previous refresh, used to detect a goal crossing; zeroed on level start.
	/// </summary>
	float _scorePrev = 0f;
	/// <summary>
	/// Stored score at level start; OnLevelFinished compares against it to decide the green tint.
	/// </summary>
	float _levelScorePrev = 0f;

	/// <summary>
	/// A star animates only when the live score exceeds this starting score.
	/// </summary>
	float _scoreAtStart = 0f;

	void Start()
	{
		_viewModel.ActionLevelShow += OnLevelShow;
		_viewModel.ActionLevelStart += OnLevelStart;
		_viewModel.ActionLevelTap += OnLevelTap;
		_viewModel.ActionLevelFinished += OnLevelFinished;

		RefreshProgressBar(true);
	}

	private void RefreshProgressBar(bool initial = false)
	{
		var def = _definitions.Levels.GetById(_viewModel.LevelId);
		float score = 0f;
		if (_viewModel.IsPlayingLevel())
		{
			score = _viewModel.GetScore();
		}
		else if (_model.GameModel.GetLevel(_viewModel.LevelId) != null)
		{
			score = _model.GameModel.GetLevel(_viewModel.LevelId).Score;
		}

		var size = ProgressBarBg.GetComponent<RectTransform>().sizeDelta;
		// The score scales this widget's width, e.g. 0.4 on an 800-wide widget gives a 320-wide
		// bar with the background's height; initial refreshes set the size directly and taps tween
		// it over 0.2 s.
		size.x = GetComponent<RectTransform>().sizeDelta.x * score;
		if (initial)
		{
			ProgressBarFg.GetComponent<RectTransform>().sizeDelta = size;
		}
		else
		{
			ProgressBarFg.GetComponent<RectTransform>().DOSizeDelta(size, 0.2f);
		}

		size = GetComponent<RectTransform>().sizeDelta;
		Vector3 position = Star1.transform.localPosition;
		// Markers are placed relative to the centre: goal 0.5 on an 800-wide widget gives x = 400
		// - 400 = 0.
		position.x = size.x * def.goal1 - size.x / 2;
		Star1.GetComponent<RectTransform>().anchoredPosition = position;
		position.x = size.x * def.goal2 - size.x / 2;
		Star2.GetComponent<RectTransform>().anchoredPosition = position;
		position.x = size.x * def.goal3 - size.x / 2;
		Star3.GetComponent<RectTransform>().anchoredPosition = position;

		int gindex = def.GetGoalIndexForScore(_scorePrev);
		int gcurrent = def.GetGoalIndexForScore(score);
		var level = _model.GameModel.GetLevel(_viewModel.LevelId);
		// Shows the greater of the stars already stored for the level and the current score's goal
		// index, so a weaker replay never removes earned stars.
		int gFinal = Mathf.Max(level == null ? 0 : level.GetStars(), gcurrent);

		Star1.gameObject.SetActive(false);
		Star2.gameObject.SetActive(false);
		Star3.gameObject.SetActive(false);

		StarsCollected1.transform.Find("StarFull").gameObject.SetActive(false);
		StarsCollected2.transform.Find("StarFull").gameObject.SetActive(false);
		StarsCollected3.transform.Find("StarFull").gameObject.SetActive(false);
		// Only the next unreached goal marker stays visible (none at three), and the first gFinal
		// collected slots show their full star.
		switch (gFinal)
		{
			case 0:
				Star1.gameObject.SetActive(true);
				break;
			case 1:
				Star2.gameObject.SetActive(true);
				StarsCollected1.transform.Find("StarFull").gameObject.SetActive(true);
				break;
			case 2:
				Star3.gameObject.SetActive(true);
				StarsCollected1.transform.Find("StarFull").gameObject.SetActive(true);
				StarsCollected2.transform.Find("StarFull").gameObject.SetActive(true);
				break;
			case 3:
				StarsCollected1.transform.Find("StarFull").gameObject.SetActive(true);
				StarsCollected2.transform.Find("StarFull").gameObject.SetActive(true);
				StarsCollected3.transform.Find("StarFull").gameObject.SetActive(true);
				break;
		}
		Star1Empty.gameObject.SetActive(false);
		Star2Empty.gameObject.SetActive(false);
		Star3Empty.gameObject.SetActive(false);
		Star1Full.gameObject.SetActive(true);
		Star2Full.gameObject.SetActive(true);
		Star3Full.gameObject.SetActive(true);

		Transform collectedStar = null;
		Transform destStar = null;

		// Animates only when the score rose above the start score, the goal index changed since
		// the last refresh and that index is the one displayed; initial refreshes skip it.
		if (score > _scoreAtStart && gindex != gcurrent && gcurrent == gFinal)
		{
			switch (gcurrent)
			{
				case 1:
					collectedStar = Star1;
					destStar = StarsCollected1.transform;
					break;
				case 2:
					collectedStar = Star2;
					destStar = StarsCollected2.transform;
					break;
				case 3:
					collectedStar = Star3;
					destStar = StarsCollected3.transform;
					break;
			}
			if (!initial && collectedStar != null)
			{
				// The slot's full star is hidden again so the flying copy can reveal it on
				// arrival.
				destStar.transform.Find("StarFull").gameObject.SetActive(false);
				ScoreAchievedParticle.transform.position = collectedStar.transform.position;
				ScoreAchievedParticle.Play();
				AnimateMoveStarToScore(collectedStar.gameObject, destStar.gameObject);
			}
		}

		_scorePrev = score;
	}

	/// <summary>
	/// Shakes a copy of the star prefab at the marker for 0.5 s, moves it to the slot over 0.3 s,
	/// then shows the slot's full star, shakes the slot and destroys the copy; the destination is
	/// read before the shake.
	/// </summary>
	private void AnimateMoveStarToScore(GameObject star, GameObject starDest)
	{
		Vector3 destPosition = starDest.transform.position;
		GameObject starInstance = Instantiate(StarPrefab.gameObject, ScoreHolder);
		starInstance.transform.position = star.transform.position;
		starInstance.transform.DOShakeScale(0.5f).OnComplete(() =>
		{
			starInstance.transform.DOMove(destPosition, 0.3f).OnComplete(() =>
			{
				starDest.transform.Find("StarFull").gameObject.SetActive(true);
				starDest.transform.DOShakeScale(0.5f);
				Destroy(starInstance.gameObject);
			});
		});
	}

	private void OnLevelFinished()
	{
		_isShow = false;
		var lvl = _model.GameModel.GetLevel(_viewModel.LevelId);
		if (!lvl.IsFirstGoalCompleted)
		{
			// Lose
			TweenFactory.Tint(ProgressBarFg.GetComponent<Image>(), Color.red, 1, 2);
		}
		else
		{
			// With the first goal met, the bar tints green only if the stored score now beats the
			// score at start; otherwise it stays untinted.
			if (lvl.Score > _levelScorePrev)
			{
				// Won
				TweenFactory.Tint(ProgressBarFg.GetComponent<Image>(), Color.green, 1, 2);
			}
		}
	}

	private void OnLevelTap()
	{
		RefreshProgressBar();
	}

	private void OnLevelStart()
	{
		// Captures the stored score before play, and zeroes _scorePrev so the first tap's goal
		// check starts from a score of 0.
		_levelScorePrev = _model.GameModel.GetLevel(_viewModel.LevelId).Score;
		_scoreAtStart = _levelScorePrev;
		_scorePrev = 0f;
		RefreshProgressBar(true);
	}

	private void OnLevelShow()
	{
		_isShow = true;

		SetActive(true);

		RefreshProgressBar(true);
	}
}
