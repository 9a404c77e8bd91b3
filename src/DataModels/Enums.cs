namespace GALTETOR.DataModels
{
    /// <summary>
    /// When a dungeon lets the hero save or escape. The dungeon editor casts a radio index to it;
    /// the order is that of DungeonModel.AllowDesplayName.
    /// </summary>
    public enum Allow
    {
        Always,
        Stairs,
        OnlyItem,
        Disallow
    }

    /// <summary>
    /// The item and monster editors cast a radio index to it; Normal must stay 0 so models that
    /// never set it attack physically.
    /// </summary>
    public enum AttackType
    {
        Normal = 0,
        Magic
    }

    public enum DeathPenalty
    {
        Level,
        Item,
        Gold,
        Equip
    }

    /// <summary>
    /// Map y grows upward, so Up is y+1 and Right is x+1.
    /// </summary>
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight
    }

    /// <summary>
    /// Manual (0) generates nothing; Random floors are generated again each time they are played.
    /// </summary>
    public enum FloorMakeMode
    {
        Manual = 0,
        Auto,
        Random
    }

    /// <summary>
    /// Same order as DungeonModel.TrapTypeModel().
    /// </summary>
    public enum TrapType
    {
        Damage,
        Arrow,
        FullRecovery,
        Hungry,
        Satiety,
        ForgetMap,
        ReleaseAllMap,
        Pitfall,
        Warp
    }

    /// <summary>
    /// Same order as ItemModelExtentions.TypeStrings(); the item editor casts its picker index.
    /// </summary>
    public enum ItemType
    {
        Weapon = 0,
        Shield = 1,
        Accessory = 2,
        Potion = 3,
        Strengthening = 4,
        Identification = 5,
        Food = 6,
        Book = 7,
        SolveCurse = 8,
        Seed = 9,
        Arrow = 10
    }

    /// <summary>
    /// Whether an item's value heals or hurts; Heal must stay 0 for potions that never set it.
    /// </summary>
    public enum ItemEffectSign
    {
        Heal = 0,
        Damage
    }

    public enum ItemEffectTarget
    {
        Hp = 0,
        Stamina
    }

    /// <summary>
    /// Numbered like Se.SeList(), so (int)se indexes that list.
    /// </summary>
    public enum SoundEffect
    {
        Biyon = 0,
        Buzzer1 = 1,
        Buzzer2 = 2,
        Cancel1 = 3,
        Cancel2 = 4,
        Cancel3 = 5,
        Cancel4 = 6,
        Cancel5 = 7,
        Cancel6 = 8,
        Cancel7 = 9,
        Cancel8 = 10,
        Chain = 11,
        Cursor1 = 12,
        Cursor2 = 13,
        Cursor3 = 14,
        Cursor4 = 15,
        Cursor5 = 16,
        Cursor6 = 17,
        Decide1 = 18,
        Decide2 = 19,
        Decide3 = 20,
        Decide4 = 21,
        Decide5 = 22,
        Decide6 = 23,
        Decide7 = 24,
        Effect = 25,
        Explosion1 = 26,
        Explosion2 = 27,
        Explosion3 = 28,
        Explosion4 = 29,
        Fire1 = 30,
        Fire2 = 31,
        Fire3 = 32,
        Flash = 33,
        GameOver = 34,
        Hyoshi = 35,
        Item1 = 36,
        Item2 = 37,
        Item3 = 38,
        Item4 = 39,
        Bite = 40,
        Kyukyusha = 41,
        Magic1 = 42,
        Magic2 = 43,
        Magic3 = 44,
        Magic4 = 45,
        Magic5 = 46,
        Magic6 = 47,
        Miss = 48,
        Paf = 49,
        Plug = 50,
        Shamisen1 = 51,
        Shamisen2 = 52,
        Spawn1 = 53,
        Spawn2 = 54,
        Stairs = 55,
        Stamp = 56,
        Star = 57,
        Strike1 = 58,
        Strike2 = 59,
        Strike3 = 60,
        Strike4 = 61,
        Strike5 = 62,
        Sword1 = 63,
        Sword2 = 64,
        Sword3 = 65,
        Sword4 = 66,
        Sword5 = 67,
        Sword6 = 68,
        Vanish1 = 69,
        Vanish2 = 70,
        Water1 = 71,
        Water2 = 72,
        Water3 = 73,
        Water4 = 74,
        Water5 = 75,
        Whip = 76,
        Whistle = 77
    }

    /// <summary>
    /// Also the index into TextHelper.EventCommandTexts(). Talk must stay 0: talk commands are
    /// built without setting Name.
    /// </summary>
    public enum CommandName
    {
        Talk = 0,
        Message,
        Picture,
        Item,
        Status,
        Shop
    }

    /// <summary>
    /// Same order as TextHelper.EventTimingTexts().
    /// </summary>
    public enum EventTiming
    {
        EnterFloor,
        ExitFloor
    }

    /// <summary>
    /// Same order as TextHelper.NumberOfExecuteTexts(); new events are Once.
    /// </summary>
    public enum NumberOfExecution
    {
        Once = 0,
        Many
    }

    public enum FaceSide
    {
        Left,
        Right
    }

    public enum ItemOperation
    {
        Increase,
        Decrease
    }

    public enum PictureOperation
    {
        Show,
        Remove
    }

    public enum StatusOparation
    {
        Heal,
        Parameter
    }

    public enum StateOperation
    {
        Cause,
        Release
    }

    /// <summary>
    /// The hero's stats an event can change. Same order as TextHelper.ParameterTexts().
    /// </summary>
    public enum Parameter
    {
        HpMax,
        Atk,
        Def,
        Agi,
        Wis
    }

    public enum ParameterOperation
    {
        Increase = 0,
        Decrease = 1
    }
}
