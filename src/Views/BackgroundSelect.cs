using UnityEngine;

namespace GALTETOR.Views {
	/// <summary>
	/// Lists the backgrounds named in Prefix (textures "Textures/" + name); choosing one reports its
	/// name and closes. Title and Prefix must be set before Start.
	/// </summary>
	public class BackgroundSelect : MonoBehaviour {

		[SerializeField]
		UILabel _titleLabel;

		[SerializeField]
		UITable _table;

		[SerializeField]
		UIButton _cancelButton;

		[SerializeField]
		GameObject _itemPrefab;

		public string Title;

		public string[] Prefix;

		public delegate void OnBackgroundSelected(string name);

		public OnBackgroundSelected onBackgroundSelected;

		void Start() {
			_titleLabel.text = Title;
			EventDelegate.Add(_cancelButton.onClick, () => {
				this.FadeClose();
			});

			foreach (var name in Prefix) {
				var n = name;
				var item = NGUITools.AddChild(_table.gameObject, _itemPrefab);
				item.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Textures/{0}", n)) as Texture;
				EventDelegate.Add(item.GetComponent<UIButton>().onClick, () => {
					this.FadeClose();
					if (onBackgroundSelected != null) {
						onBackgroundSelected(n);
					}
				});
			}

			_table.Reposition();
		}
	}
}
