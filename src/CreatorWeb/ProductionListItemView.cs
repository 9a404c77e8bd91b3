/*
 * Shows one production's title, author and star count and keeps its ProductionInfo, raising
 * onSelectProduct with that info when the button is clicked. SetTexture decodes a Base64
 * screenshot, then overrides the image's own size with a fixed 100 by 178 display.
 */
using GALTETOR.API;
using GALTETOR.DataModels;

using UnityEngine;

namespace GALTETOR.CreatorWeb
{
  public class ProductionListItemView : MonoBehaviour
  {
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _authorLabel;
    [SerializeField]
    private UILabel _starCountLabel;
    [SerializeField]
    private UITexture _screenShotTexture;
    [SerializeField]
    private UIButton _btn;

    private ProductionInfo _info;

    public void SetData( ProductionInfo info )
    {
      _titleLabel.text = info.title;
      _authorLabel.text = info.author;
      _starCountLabel.text = info.star;
      _info = info;
    }

    public void SetTexture( string enc )
    {
      _screenShotTexture.SetTexture( enc );
      _screenShotTexture.width = 100;
      _screenShotTexture.height = 178;
    }


    /// <summary>
    /// The click handler reads _info at click time, so SetData can run before or after Start.
    /// </summary>
    private void Start()
    {
      _btn.onClick.Add(new EventDelegate(()=>
      {
        if ( onSelectProduct != null )
        {
          onSelectProduct.Invoke(_info);
        }
      }));
    }

    public delegate void OnSelectProduct( ProductionInfo info );
    public OnSelectProduct onSelectProduct;
  }
}
