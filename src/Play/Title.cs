/*
 * Title screen whose new-game, load-game and close buttons each run a public list of EventDelegate
 * callbacks. It also has setters for the title text and the background texture.
 */
using System.Collections.Generic;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Play
{
	public class Title : MonoBehaviour
	{
		[SerializeField]
		UILabel _titleLabel;
		
		[SerializeField]
		UITexture _backgroundTexture;
		
		[SerializeField] 
		UIButton _newGameButton;
		[SerializeField] 
		UIButton _loadGameButton;
		
		[SerializeField]
		UIButton _closeButton;
		
		/// <summary>
		/// Each list is run by the matching button's click handler, which Start wires up.
		/// </summary>
		public List<EventDelegate> onNewGame;
		public List<EventDelegate> onLoadGame;
		public List<EventDelegate> onClose;
		
		void Start()
		{
			EventDelegate.Add(_newGameButton.onClick, () => 
			{
				EventDelegate.Execute(onNewGame);
			});
			EventDelegate.Add(_loadGameButton.onClick, () => 
			{
				EventDelegate.Execute(onLoadGame);
			});
			
			EventDelegate.Add(_closeButton.onClick, () => 
			{
				EventDelegate.Execute(onClose);
			});
		}

		public void SetTitle(string title)
		{
			_titleLabel.text = title;
		}
		
		public void SetBackground(string name)
		{
			// Loads the texture from Resources under Textures. A missing asset, or one that is not
			// a Texture, leaves mainTexture null.
			_backgroundTexture.mainTexture = Resources.Load(string.Format("Textures/{0}", name)) as Texture;
		}
		
		public void SetBackgroundCustom(string encode)
		{
			// Hands the encoded string, with false, to the texture's SetTexture.
			_backgroundTexture.SetTexture(encode, false);
		}
	}
}
