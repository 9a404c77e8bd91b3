/*
 * Builds one page of production items under a table. Each item gets its data, passes its selection
 * on through the page's own onSelectProduct, and loads its screenshot in a coroutine started on
 * the page. The table is repositioned once, after all items exist and before any screenshot
 * arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using JsonFx.Json;

using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Views;

using UnityEngine;

namespace GALTETOR.CreatorWeb
{
  public class CreatorWebListPage : MonoBehaviour
  {
    [SerializeField]
    private GameObject _productionItemPrefab;
    [SerializeField]
    private UITable _table;

    public int PageNumber = 0;

    public void CreateList( IEnumerable<ProductionInfo> list )
    {
      // 6個プレハブ生成
      foreach ( var p in list )
      {
        var item = this.Create<ProductionListItemView>( _table.gameObject, _productionItemPrefab );
        item.SetData( p );

        // The lambda reads the page's onSelectProduct when the item is clicked, so handlers added
        // after CreateList returns are still reached.
        item.onSelectProduct = (info) =>
        {
          if ( onSelectProduct != null )
          {
            onSelectProduct.Invoke( info );
          }
        };

        // Int32.Parse throws on a non-numeric rpg_id, which ends the loop before the remaining
        // items are created.
        int rpg_id = Int32.Parse(p.rpg_id);
        StartCoroutine( GetScreenShot( rpg_id, 1, item ) );
      }

      _table.Reposition();
    }

    /// <summary>
    /// On a request error the mini loading indicator closes and no texture is set.
    /// </summary>
    private IEnumerator GetScreenShot( int id, int num, ProductionListItemView tar )
    {
      // Screenshot number 1 is requested, and the item shows its mini loading indicator until the
      // request finishes.
      var ss = CreatorWebAPIs.ScreenShot(id, num);
      var ld = tar.LoadingOnMini();
      yield return ss;
      ld.Close();

      if ( ss.error == null )
      {
        // The screenshot string goes to SetTexture, which decodes it as Base64 image data.
        var ss_data = JsonReader.Deserialize<GetScreenShotResponse>(ss.text);
        tar.SetTexture(ss_data.screenshot);
      }
    }

    public delegate void OnSelectProduct( ProductionInfo info );
    public OnSelectProduct onSelectProduct;
  }
}
