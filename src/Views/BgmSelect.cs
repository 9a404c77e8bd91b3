/*
 * A picker for BGM or SE. SetTable fills the table from the matching list and preselects an index,
 * and every table selection previews that sound through AudioManager. OK reports the index and
 * name through onSelect and closes, while closing fades the view and restores ResumeBgm when
 * another clip is playing. SetTable must run before OK, since Select reads _lineUp.
 */
using GALTETOR.DataModels;

using UnityEngine;

namespace GALTETOR.Views
{
  public class BgmSelect : MonoBehaviour
  {
    [SerializeField]
    private SelectTable _bgmTable;

    [SerializeField]
    private UIButton _okButton;
    [SerializeField]
    private UIButton _cancelButton;

    [SerializeField]
    private UILabel _titleLabel;

    private int _current = 0;
    private string[] _lineUp;
    private BgmOrSe _bgmOrSe;

    private void Start()
    {
      this._cancelButton.onClick.Add(new EventDelegate(Close));
      this._okButton.onClick.Add(new EventDelegate(Select));

      this._bgmTable.onSelect.Add(new EventDelegate(() =>
      {
        // The table's index is kept so OK reports the last previewed entry.
        this._current = _bgmTable.Current.Value;

        if (_bgmOrSe == BgmOrSe.Bgm)
        {
          AudioManager.Instance.PlayBGM(this._current);
        }
        else if ( _bgmOrSe == BgmOrSe.Se )
        {
          AudioManager.Instance.PlaySE(this._current);
        }
      }));
    }

    public delegate void OnSelect(int num, string name);
    public OnSelect onSelect;

    private void Select()
    {
      if (onSelect != null)
      {
        // _current indexes _lineUp, holding either SetTable's value or the last selection.
        onSelect.Invoke(_current,_lineUp[_current]);
      }

      Close();
    }

    private void Close()
    {
      this.FadeClose();

      // A null or empty ResumeBgm (the SE pickers set none) resumes nothing.
      if (AudioManager.Instance.AttachBGMSource.clip != null &&
        !string.IsNullOrEmpty(ResumeBgm) &&
        ResumeBgm != AudioManager.Instance.AttachBGMSource.clip.name )
      {
        AudioManager.Instance.PlayBGM(ResumeBgm);
      }
    }

    public void SetTable( int current, BgmOrSe bgmOrSe )
    {
      _bgmOrSe = bgmOrSe;

      if (bgmOrSe == BgmOrSe.Bgm)
      {
        _lineUp = Bgm.BgmList();
        _titleLabel.text = UILocalize.GetLocalizedString("BGM");
      }
      else if (bgmOrSe == BgmOrSe.Se)
      {
        _lineUp = Se.SeList();
        _titleLabel.text = UILocalize.GetLocalizedString("SE");
      }

      // The table is cleared first so repeated calls do not duplicate entries.
      _bgmTable.ResetAll();

      foreach( var name in _lineUp )
      {
        _bgmTable.Add(name);
      }

      _bgmTable.Reposition();

      // Set directly so pressing OK without touching the table reports the passed index.
      _current = current;
      _bgmTable.ForceSelect(current);
    }

    public string ResumeBgm;
  }
}
