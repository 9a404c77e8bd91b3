/*
 * Static helpers that open an alert through AlertView.MakeAlertViewModel with localized button
 * labels, either a single OK button or OK plus Cancel. Passing null as the second label is how the
 * one-button form is made. Alert inherits these helpers and adds nothing of its own.
 */
using UnityEngine;
using TELVOBEX.Views;

namespace GALTETOR.DataModels
{
	public class CommonAlertViewModel : MonoBehaviour {
		
		// 1ボタン
		public static AlertView ShowMessageSingle (GameObject root, GameObject _alertView, string title = null, string message = null) {
			return AlertView.MakeAlertViewModel (title, message, UILocalize
			                                                .GetLocalizedString ("OK"), null, root, _alertView);
		}
		
		// 2ボタン
		public static AlertView ShowMessageDouble (GameObject root, GameObject _alertView, string title = null, string message = null) {
			return AlertView.MakeAlertViewModel (title, message, UILocalize
			                                                .GetLocalizedString ("OK"), UILocalize.GetLocalizedString ("Cancel"), root, _alertView);
		}
		
		/// <summary>
		/// Builds the same OK and Cancel alert as ShowMessageDouble, but title and message have no
		/// defaults, so every caller must pass both, even if only as null.
		/// </summary>
		public static AlertView ShowDialog (GameObject root, GameObject _alertView, string title, string message) {
			return AlertView.MakeAlertViewModel (title, message, UILocalize
			                                                .GetLocalizedString ("OK"), UILocalize.GetLocalizedString ("Cancel"), root, _alertView);
		}
	}

	public class Alert : CommonAlertViewModel
	{
	}
}
