/*
 * Lists effect previews and reports a choice: each preview's sibling Button yields effect id
 * index+1, so the first is id 1, and cancel yields null. onSelect must be assigned before any
 * click.
 */
using UnityEngine;
using GALTETOR.Views;
using GALTETOR.Play;
namespace GALTETOR.Pages
{
    public class EffectSelectView : MonoBehaviour
    {
        public delegate void OnSelect(int? select);
        [SerializeField] UITable _table;
        [SerializeField] EffectUVPanel[] _evs;
        [SerializeField] UIButton _cancelButton;

        public OnSelect onSelect;

        void Start()
        {
            for (int i = 0; i < _evs.Length; i++)
            {
                var ev = _evs[i];
                ev.PlayOnCenter(EffectIdList.GetEffect(i+1), true);
                var button = ev.transform.parent.FindChild("Button").GetComponent<UIButton>();
                // A copy, so each closure keeps its own index instead of the shared loop variable.
                var i1 = i;
                EventDelegate.Add(button.onClick, () =>
                {
                    onSelect(i1 + 1);
                });
            }

            _table.Reposition();

            EventDelegate.Add(_cancelButton.onClick, () =>
            { 
                onSelect(null);
            });
        }
    }
}
