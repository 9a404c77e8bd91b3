/*
 * Drives the creator web browsing screen. It first fetches a total count for the current sort
 * type, then loads pages of six productions on demand, each one a CreatorWebListPage placed 1000
 * units lower in the grid. AllCount must succeed before GetPage or the new-page button run, since
 * both read _allCount.Value. Changing the sort type destroys every page and starts again at page
 * 0. Selecting an item fetches its detail and opens a detail view, whose play action goes through
 * the advertisement gate before loading the Play scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using JsonFx.Json;

using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Views;

using UnityEngine;

namespace GALTETOR.CreatorWeb
{
  public class CreatorWebTopView : MonoBehaviour
  {
    [SerializeField]
    private GameObject _productionPagePrefab;
    [SerializeField]
    private UIScrollView _scrollView;
    private Vector3 _initialScrollViewPos;

    [SerializeField]
    private UIGrid _grid;

    [SerializeField]
    private UICenterOnChild _centerOnChild;

    [SerializeField]
    private UIButton _backButton;

    [SerializeField]
    private UIButton _changeSortTypeButton;
    [SerializeField]
    private UILabel _sortTypeLabel;

    [SerializeField]
    private UILabel _pageCountLabel;

    [SerializeField]
    private UIButton _newPageButton;
    /// <summary>
    /// Zero-based index of the newest requested page.
    /// </summary>
    private int _requestPageNumber = 0;

    private int? _allCount;
    /// <summary>
    /// Total page count, shown as the label's denominator.
    /// </summary>
    private int _denom = 0;
    private List<CreatorWebListPage> _listPages = new List<CreatorWebListPage>();
    private RequestListType _requestListType = RequestListType.Download;

    [SerializeField]
    private GameObject _productDetailPrefab;
    
    [SerializeField]
    private TransitionFadeInOut _fadeInOutScreen;
    
    private void Start()
    {
      StartCoroutine(Initialize());

      _backButton.onClick.Add(
        new EventDelegate(
          () =>
          {
            // Stops pending requests so none of them can add a page or open a view during the fade
            // back to Title.
            StopAllCoroutines();
            StartCoroutine(Back());
          }));

      _newPageButton.onClick.Add(new EventDelegate(() =>
      {
        // Ceiling division for the page count. With 13 items, 13/6 is 2 and the remainder adds 1,
        // giving 3. Presses are then accepted only while _requestPageNumber+1 is below 3, so at
        // most pages 1 and 2 get loaded.
        int maxPage = ( _allCount.Value / 6 );
        if ( _allCount % 6 > 0 ) { maxPage++; }
        if ( maxPage <= _requestPageNumber + 1 ) { return; }

        _requestPageNumber++;
        StartCoroutine(GetPage());
      }));
      
      _changeSortTypeButton.onClick.Add(
        new EventDelegate(
          () => {
            // Stops in-flight requests so a page for the old sort type cannot be added after the
            // list is cleared.
            StopAllCoroutines();
            StartCoroutine(ChangeSortTypeCoroutine());
          }
          )
        );

      _centerOnChild.onFinished = () =>
      {
        float diff = _scrollView.transform.localPosition.y - _initialScrollViewPos.y;
        // Pages sit 1000 units apart. Dividing the scroll offset by 990 and truncating gives a
        // zero-based index, so 1000 gives page 2 and 1980 gives page 3.
        int curPage = (int)( diff / 990f )+1;
        _pageCountLabel.text = curPage + "/" + _denom;
      };

      WatchUrlScheme.Setup(this);
    }

    private IEnumerator ChangeSortTypeCoroutine()
    {
      // Steps through the enum and wraps to Hot on reaching Dummy, so Dummy is never requested.
      _requestListType++;
      if ( _requestListType == RequestListType.Dummy )
      {
        _requestListType = RequestListType.Hot;
      }
      _sortTypeLabel.text = TagName(_requestListType);

      yield return this.StartCoroutine(AllCount());

      if ( _listPages.Count > 0 )
      {
        // The new-page button lives under the newest page, so it is moved back onto this view
        // before the pages are destroyed with it.
        _newPageButton.transform.parent = transform;
        foreach ( var list in _listPages )
        {
          DestroyImmediate(list.gameObject);
        }
        _listPages = new List<CreatorWebListPage>();
      }

      // A failed count leaves _allCount null, and a null nullable compares false here, so neither
      // a failure nor a zero count loads a page.
      if ( _allCount > 0 )
      {
        _requestPageNumber = 0;

        yield return this.StartCoroutine(GetPage());

        // Resets the scroll position and the panel clip to the values captured in Initialize, so
        // page 1 is shown.
        _scrollView.transform.localPosition = _initialScrollViewPos;
        _scrollView.GetComponent<UIPanel>().clipOffset = Vector3.zero;
      }
    }

    private IEnumerator Initialize()
    {
      _sortTypeLabel.text = TagName(_requestListType);
      // Captured once and used as the origin for page-label arithmetic and for resets.
      _initialScrollViewPos = _scrollView.transform.localPosition;

      yield return this.StartCoroutine(AllCount());

      // _allCount stays null only when the count request failed.
      if ( _allCount == null ) { yield break; }

      yield return this.StartCoroutine(GetPage());
    }

    private IEnumerator GetPage()
    {
      // A page that is already loaded is not requested again.
      if ( _listPages.Any(x => x.PageNumber == _requestPageNumber ) )
      {
        yield break;
      }

      WWW www = CreatorWebAPIs.List(_requestPageNumber, _requestListType);

      var ld = this.LoadingOn();
      yield return www;
      ld.Close();

      if ( www.error == null )
      {
        var list = JsonReader.Deserialize<IEnumerable<ProductionInfo>>(www.text);

        CreateList(list);

        // This is the last zero-based page index. With 13 items it is 2-1+1 = 2, with 12 items it
        // is 2-1 = 1. Once that page loads, the button hides.
        int maxPage = (_allCount.Value / 6) -1;
        if ( _allCount % 6 > 0 ){ maxPage++; }

        if ( maxPage <= _requestPageNumber )
        {
          _newPageButton.gameObject.SetActive(false);
        }

        UIButton.ExclusiveFlag = false;
      }
      else
      {
        Debug.Log(www.error);
        // The page was not loaded, so the next press asks for it again.
        _requestPageNumber--;
      }
    }

    private void CreateList( IEnumerable<ProductionInfo> list )
    {
      var page = this.Create<CreatorWebListPage>(_grid.gameObject, _productionPagePrefab);
      page.PageNumber = _requestPageNumber;
      // Pages are stacked downward, 1000 units per index.
      page.transform.localPosition = new Vector3(0,-_requestPageNumber * 1000,0);
      _listPages.Add(page);
      page.CreateList(list);

      page.onSelectProduct += (info) =>
      {
        this.StartCoroutine(GetProductDetail(info));
      };

      // The button is moved under the newest page, 503 units below its origin, so it follows the
      // end of the list.
      _newPageButton.transform.parent = page.transform;
      _newPageButton.transform.localPosition = new Vector2(0,-503);
    }

    private IEnumerator GetProductDetail( ProductionInfo info )
    {
      int rpg_id = Int32.Parse(info.rpg_id);
       
      WWW www = CreatorWebAPIs.Detail(rpg_id);

      yield return www;

      if ( www.error == null )
      {
        var response = JsonReader.Deserialize<GetDetailResponse>(www.text);

        ProductDetailModel detail_model = new ProductDetailModel
        {
          GameTitle = info.title,
          Author = info.author,
          Date = response.date,
          Desctiption = response.description,
          AccessCode = response.access_code,
          Star = info.star,
          RpgId = rpg_id
        };

        var detailView = this.Create<ProductDetailView>(_productDetailPrefab);

        // Unity treats a yielded object that is not a yield instruction as a one-frame wait, so
        // SetData runs on the next frame.
        yield return detailView;

        detailView.SetData( detail_model );
        detailView.onPlayGame += () =>
        {
          // ShowAdvertisement invokes the callback either after an ad finishes or at once, and
          // then PlayGame fades out and loads the scene.
          this.ShowAdvertisement(() => {
            StartCoroutine(PlayGame());
          });
        };
      }
    }

    private IEnumerator PlayGame()
    {
      yield return new WaitForSeconds(0.2f);

      yield return _fadeInOutScreen.FadeOutScreen();

      yield return new WaitForSeconds(0.15f);
      Application.LoadLevel("Play");
    }

    private IEnumerator AllCount()
    {
      WWW www = CreatorWebAPIs.Count(_requestListType);

      yield return www;

      if ( www.error == null )
      {
        var response = JsonReader.Deserialize<GetCountResponse>(www.text);
        _allCount = int.Parse( response.all_count );
        // Ceiling division again: 13 items give 3 pages, 12 give 2.
        int page = _allCount % 6 > 0 ? 1 : 0;
        _denom = (_allCount.Value / 6) + page;

        if ( _allCount > 0 )
        {
          _pageCountLabel.text = "1/" + _denom;
        }
        else
        {
          _pageCountLabel.text = "0/0";
        }
        
        // The button appears only when there is more than one page.
        _newPageButton.gameObject.SetActive( _allCount > 6 );
      }
    }
    
    private string TagName( RequestListType t )
    {
      // Dummy gets the Hot label, and any other unlisted value gets an empty string.
      switch (t)
      {
        case RequestListType.Hot:
          return UILocalize.GetLocalizedString("Web_Sort_Hot");
        case RequestListType.Recent:
          return UILocalize.GetLocalizedString("Web_Sort_Recent");
        case RequestListType.Star:
          return UILocalize.GetLocalizedString("Web_Sort_Star");
        case RequestListType.Download:
          return UILocalize.GetLocalizedString("Web_Sort_Download");
        case RequestListType.Hours24:
          return UILocalize.GetLocalizedString("Web_Sort_Hours24");
        case RequestListType.Dummy:
          return UILocalize.GetLocalizedString("Web_Sort_Hot");
        default:
          return string.Empty;
      }
    }

    private IEnumerator Back()
    {
      yield return _fadeInOutScreen.FadeOutScreen();

      yield return new WaitForSeconds(0.2f);
      Application.LoadLevel("Title");
    }
  }
}
