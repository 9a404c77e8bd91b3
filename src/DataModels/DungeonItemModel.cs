/*
 * Describes an item lying on a dungeon floor, either a gold pile or a copy of an inventory entry,
 * and keeps its icon and position in step with its DungeonItemView.
 */
using GALTETOR.Views;

namespace GALTETOR.DataModels
{
    public class DungeonItemModel
    {
        public ItemModel OriginalModel;
        public Position CurrentPosition;

        public DungeonItemView View;

        public bool IsPut;
        public string ViewedItemName;
        public bool Curse;
        public int EquipmentCorrect;
        public int? Number;
        public bool IsRide;
        public int? Gold;

        public DungeonItemModel(int gold)
        {
            Gold = gold;
        }

        public DungeonItemModel()
        { }

        public DungeonItemModel(InventoryItemModel item)
        {
            // View, position and Gold stay unset, so View must be assigned before MakeItem or
            // SetPosition.
            OriginalModel = item.Item;
            IsPut = true;
            ViewedItemName = item.ViewedItemName;
            EquipmentCorrect = item.EquipmentCorrect;
            Number = item.Number;
            Curse = item.Curse;
        }

        public void MakeItem()
        {
            // The gold constructor leaves OriginalModel null, so gold piles need MakeItem(iconId).
            View.MakeItem(OriginalModel.IconId);
        }

        public void MakeItem(int iconId)
        {
            View.MakeItem(iconId);
        }

        public void SetPosition(Position pos)
        {
            CurrentPosition = pos;

            View.SetPosition(pos);
        }
    }
}
