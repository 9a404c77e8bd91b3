/*
 * Shows a tips dialog with a single text. ShowTips loads the prefab from Resources, creates the
 * view under the given behaviour, and fills its label with localized text chosen by a key from
 * SimpleTipsTypeKey.
 */
using GALTETOR;
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Views;
using UnityEngine;

namespace GALTETOR.Views
{
	public class SimpleTipsDialogView : MonoBehaviour 
	{
		[SerializeField]
		private UILabel _textLabel;

		[SerializeField]
		private UIButton _closeButton;

		private void Start()
		{
			EventDelegate.Add(_closeButton.onClick, ()=> { this.FadeClose(); });
		}

		public static void ShowTips(MonoBehaviour obj, string key)
		{
			var prefab = Resources.Load("Prefabs/Other/SimpleTipsDialog") as GameObject;
			var view = obj.Create<SimpleTipsDialogView>(prefab);
			view._textLabel.text = LoadTips(key);
		}

		private static string LoadTips(string key)
		{
			// The key constants serve as case labels: DungeonLevel maps to Floor_Level_Help and
			// GrowthCurve to Get_Exp_Notice. Any other key gives an empty label instead of an
			// error.
			switch (key) 
			{
			case SimpleTipsTypeKey.DungeonLevel:
				return UILocalize.GetLocalizedString("Floor_Level_Help");
			case SimpleTipsTypeKey.GrowthCurve:
				return UILocalize.GetLocalizedString("Get_Exp_Notice");
			default:
				return string.Empty;
			}
		}
	}

	public class SimpleTipsTypeKey
	{
		public const string DungeonLevel = "DungeonLevel";
		public const string GrowthCurve = "GrowthCurve";
	}
}
