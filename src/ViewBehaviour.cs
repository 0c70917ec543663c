/*
 * Base component for UI views: protected properties pass through the shared model, view model,
 * definitions and settings held on MainApp, and Update counts down to call an overridable Update1s
 * hook about once per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewBehaviour : MonoBehaviour
{
		/// <summary>
		/// Starts at zero, so the first Update already calls Update1s.
		/// </summary>
		float _timer1s;

		protected Belvolix.Model.IModel _model
		{
				get
				{
						return MainApp.Model;
				}
		}

		protected Belvolix.MakeShapes.ViewModel.ViewModel _viewModel
		{
				get
				{
						return MainApp.ViewModel;
				}
		}

		protected Belvolix.Model.Definitions _definitions
		{
				get
				{
						return MainApp.Definitions;
				}
		}

		protected GameSettingsData _gameSettings
		{
				get
				{
						return MainApp.GameSettingsData;
				}
		}

		void Update()
		{
				_timer1s -= Time.deltaTime;

				if (_timer1s <= 0)
				{
						// Resetting to exactly one second, not adding, discards any overshoot from
						// long frames.
						_timer1s = 1f;
						Update1s();
				}
		}

		protected virtual void Update1s()
		{
		}

		protected string FormatDouble(double value)
		{
				return Belvolix.MakeShapes.ViewModel.ViewModel.FormatNew(value);
		}

		public void SetActive(bool value)
		{
				gameObject.SetActive(value);
		}
}
