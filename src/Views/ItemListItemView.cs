/*
 * A list-row button that shows an item name with an optional count and can highlight itself by
 * wrapping its label in yellow color markup, restoring the plain name from OriginName.
 */
using System;
using UnityEngine;

namespace GALTETOR.Views {
    public class ItemListItemView : ButtonWithLabel {
        [SerializeField]
        private UILabel _numberLabel = null;

        public bool Hilighted { get; private set; }
        public string OriginName { get; private set; }

        public Guid Hash { get; set; }

        public void SetData(string name, int? number) {
            Text = name;
            OriginName = name;
            // A null number leaves the count label empty.
            _numberLabel.text = number.HasValue ? number.ToString() : string.Empty;
        }

        public void Hilight(bool b) {
            Hilighted = b;
            Label.color = Color.white;

            // 補導中の場合は対象を除く文字色を戻さないといけない...
            var searching = Label.text.IndexOf("[");
            if (searching >= 0) {
                var pos = Label.text.IndexOf("]");
                var afterPos = Label.text.Substring(pos + 1);
                var startPos = afterPos.IndexOf("[");
                if (startPos > 0) {
                    afterPos = afterPos.Substring(0, startPos);
                    Label.text = b ? "[FFFF00]" + afterPos + "[-]" : OriginName;
                    return;
                }
            }

            Label.text = b ? "[FFFF00]" + OriginName + "[-]" : OriginName;
        }
    }
}
