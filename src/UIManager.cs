using UnityEngine;

/// <summary>
/// Switches between the main screen (the level list) and the game screen.
/// </summary>
public class UIManager : ViewBehaviour
{
	public UIScreenMain ScreenMain;
	public UIScreenGame ScreenGame;
	public GameObject Loading;
	public TMPro.TextMeshProUGUI TotalStars;

	public void ShowMain()
	{
		_viewModel.CloseLevel();

		ScreenGame.HideScreen();
		ScreenGame.SetActive(false);

		// HideScreen first, so a repeated ShowMain leaves one unlock listener.
		ScreenMain.HideScreen();
		ScreenMain.SetActive(true);
		ScreenMain.ShowScreen();
		ScreenMain.ShowLevelsList();

		ShowTotalStars();
	}

	public void ShowGame()
	{
		ScreenMain.HideScreen();
		ScreenMain.SetActive(false);

		ScreenGame.SetActive(true);
	}

	public void ShowLoading(bool show)
	{
		Loading.SetActive(show);
	}

	public void ShowTotalStars()
	{
		TotalStars.text = _model.GameModel.GetTotalStars().ToString();
	}
}
