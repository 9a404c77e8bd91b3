/*
 * Builds a menu with Next, optional Save and Escape, and Cancel buttons, and lets a caller wait
 * until one is clicked. SetRule fills the grid and sizes the widget. AwaitResponse clears Response
 * and returns a coroutine that ends once any button's click handler stores its choice.
 */
using System.Collections;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
	public class ConfirmNextFloorDialog : MonoBehaviour
	{
	    [SerializeField]
	    private UIGrid _selectGrid;

	    [SerializeField]
	    private UIWidget _widget;

	    [SerializeField]
	    private GameObject _menuButtonPrefab;

	    public void SetRule(bool canSave, bool canEscape)
	    {
	        // Height grows by 50 only for the optional buttons; the 116 base leaves room for Next
	        // and Cancel.
	        var height = 0;

	        // Buttons are created in display order: Next first, the optional ones in between,
	        // Cancel last.
	        var next = _selectGrid.Create<ButtonWithLabel>(this._menuButtonPrefab);
	        next.SetText(UILocalize.GetLocalizedString("Dungeon_Stairs_Next_Floor"));
	        EventDelegate.Add(next.OnClick, () => this.Response = ConfirmNextFloorDialogResponse.Next);

	        if (canSave)
	        {
	            var save = _selectGrid.Create<ButtonWithLabel>(this._menuButtonPrefab);
	            save.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Save"));
	            EventDelegate.Add(save.OnClick, () => this.Response = ConfirmNextFloorDialogResponse.Save);
	            height += 50;
	        }

	        if (canEscape)
	        {
	            var escape = _selectGrid.Create<ButtonWithLabel>(this._menuButtonPrefab);
	            escape.SetText(UILocalize.GetLocalizedString("Dungeon_Menu_Escape"));
	            EventDelegate.Add(escape.OnClick, () => this.Response = ConfirmNextFloorDialogResponse.Escape);
	            height += 50;
	        }

	        var cancel = _selectGrid.Create<ButtonWithLabel>(this._menuButtonPrefab);
	        cancel.SetText(UILocalize.GetLocalizedString("Dungeon_Stairs_Cancel"));
	        cancel.Se = SoundEffect.Cancel6;
	        EventDelegate.Add(cancel.OnClick, () => this.Response = ConfirmNextFloorDialogResponse.Cancel);

	        _selectGrid.Reposition();
	        // With canSave and canEscape both true, the height is 116 + 100 = 216.
	        _widget.height = 116 + height;
	    }

	    public Coroutine AwaitResponse()
	    {
	        // Clearing first matters: a Response left from an earlier click would otherwise end
	        // the new wait at once.
	        this.Response = null;
	        return StartCoroutine(AwaitResponseIterator());
	    }

	    public ConfirmNextFloorDialogResponse? Response
	    {
	        get; private set;
	    }

	    private IEnumerator AwaitResponseIterator()
	    {
	        // Checks once per frame with no timeout, so the wait lasts until a button is clicked.
	        while (!this.Response.HasValue)
	            yield return null;
	    }
	}
}
