/*
 * Holds the current run's state on a MonoBehaviour and mirrors it field for field in
 * PlayingDataJson, which is the type that gets serialized. DataToJson and SetFromJson copy
 * references between the two, and Save passes this object to SaveFunction.SavePlayData, which
 * serializes the DataToJson snapshot. A new field must be added to both classes and to both copy
 * methods, or it is left out of saves.
 */
using GALTETOR.DataModels;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Play
{
    public class PlayingData : MonoBehaviour
    {
        public PlayerModel PlayerModel;		
        public int Gold;
        public List<InventoryItemModel> Inventory;
        public List<InventoryItemModel> Storage;
        public DungeonModel EntryDungeonModel;
        
        //クリアしたものは保存しておく
        public List<DungeonClearInfo> DungeonClearInfo;
        
        //エンディングを見てからはフリープレイ中のリセットなどで再度表示しない
        public bool AlreadySeenEnding = false;
        
        // パーティ全滅時に最後に入ったダンジョン
        // 10F, 20Fの仲間合流時に随時更新( おおよそのリスポーン場所を10Fの仲間の入った階,20Fの仲間を入れた階に設定するため)
        public DungeonRestoreInfo DungeonRestoreInfo;
        
        public PlayingDataJson DataToJson()
        {
            // The snapshot holds the same list and model references as this object, so changes
            // made through it also change the live data.
            return new PlayingDataJson()
            {
                PlayerModel = this.PlayerModel,
                Gold = this.Gold,
                Inventory = this.Inventory,
                Storage = this.Storage,
                EntryDungeonModel = this.EntryDungeonModel,
                DungeonClearInfo = this.DungeonClearInfo,
                AlreadySeenEnding = this.AlreadySeenEnding,
                DungeonRestoreInfo = this.DungeonRestoreInfo,
            };
        }
        
        public bool Save(string createDate)
        {
            // Returns false when the file could not be written.
            return DataModels.SaveFunction.SavePlayData(createDate, this);
        }

        public void SetFromJson (PlayingDataJson json)
        {
            // Every field is overwritten, including AlreadySeenEnding, so a null list in json
            // replaces the current list with null.
            this.PlayerModel = json.PlayerModel;
            this.Gold = json.Gold;
            this.Inventory = json.Inventory;
            this.Storage = json.Storage;
            this.EntryDungeonModel = json.EntryDungeonModel;
            this.DungeonClearInfo = json.DungeonClearInfo;
            this.AlreadySeenEnding = json.AlreadySeenEnding;
            this.DungeonRestoreInfo = json.DungeonRestoreInfo;
        }

    }

    public class DungeonClearInfo
    {
        public Guid UniqueId;
        public bool IsClear;
        public int Tidemark;
        public List<List<Guid>> DigestedEventFlag;
    }
    
    public class DungeonRestoreInfo
    {
        public DataModels.DungeonModel DungeonSource;	//出発したダンジョン
        public DataModels.FloorModel CurrentFloor;		//今出発したダンジョンの何階まで行ったか
        public int CurrentFloorIndex;
        public int Hp;									//前回のHP
        public int Stamina;								//行動可能度
        public bool ForceNextFloor = false;
    }

    public class PlayingDataJson
    {
        public PlayerModel PlayerModel;		
        public int Gold;
        public List<InventoryItemModel> Inventory;
        public List<InventoryItemModel> Storage;
        public DungeonModel EntryDungeonModel;
        
        //クリアしたものは保存しておく
        public List<DungeonClearInfo> DungeonClearInfo;
        
        //エンディングを見てからはフリープレイ中のリセットなどで再度表示しない
        public bool AlreadySeenEnding;   
        
        // パーティ全滅時に最後に入ったダンジョン
        // 10F, 20Fの仲間合流時に随時更新( おおよそのリスポーン場所を10Fの仲間の入った階,20Fの仲間を入れた階に設定するため)
        public DungeonRestoreInfo DungeonRestoreInfo;   
    }

}
