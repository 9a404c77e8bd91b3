using UnityEngine;

/// <summary>
/// Static tuning values shared by game generation; all are mutable statics, so any change at
/// runtime affects every later reader.
/// </summary>
public class Define
{
	public static bool Advertise = true;
	public static int AdvertisementCount = 4;
	public static int CurseCorrect = -1;
	public static int TrapDropRandom;
	public static string UnrecognizedNameDefault = "???????????????";
	//モンスターが出現する確率
	public static int ProbabilityOccurrenceMonster = 75;
	/// <summary>
	/// Percent-style chance used when a second monster may also appear.
	/// </summary>
	public static int ProbabilityOccurrenceMonsterDouble = 30;
	//モンスターが主人公を見つける確率
	public static int DiscoverPlayerDistance = 5;
	//モンスターが移動しなくなる確率
	public static int DontMoveMonster = 30;

	//クリティカル
	public static int CriticalRate = 2;
	//クリティカルダメージ倍率
	public static float CriticalDamageRate = 3.2f;

	//合計命中率 = 命中率 - 回避率 （子クラスで加算されます）
	public static float BasicHitRatePlayer = 90.0f;
	public static float BasicHitRateMonster = 85.0f;

	//モンスターが生成される歩数
	public static int SpawnNewMonsterPerSteps = 64;
	//プレイヤーとモンスターの距離
	public static int DistanceMonsterAppears = 20;
	//部屋にモンスターが生成される確率
	public static int ProbabilityAppearsInRoom = 30;
	//後半にモンスターレベルが出現する幅
	public static int OccurrenceMonsterLevelRange = 2;

	//回復力（子クラスで加算されます）
	public static int HealHpPerTurn = 10;
	public static int HealStaminaPerTurn = 14;

	/// <summary>
	/// Kept at 1 here; meaning of the range depends on the caller.
	/// </summary>
	public static int ItemDropRandom = 1;

	// 矢のトラップの叩き出しダメージ割合 (叩き出しダメージ / 矢のトラップの上限 )
	// この値を超えると、 使用ステータスの値( 力 OR 知力 ) / 2 を乗算する
	// 矢のトラップの使用ステータス 力
	public static int ArrowTrapDamagePercent = 10;

	// 地面のトラップの叩き出しダメージ割合 (叩き出しダメージ / 地面のトラップの上限 )
	// この値を超えると、 使用ステータスの値( 力 OR 知力 ) / 2 を乗算する
	// 地面のトラップの使用ステータス 力
	public static int DamageTrapDamagePercent = 15; 

	/// <summary>
	/// Stat gains applied per level-up; e.g. three level-ups add 9 HP and 3 to each other stat.
	/// </summary>
	public static int HpGrowthPerLevelup = 3;
	public static int AtkGrowthPerLevelup = 1;
	public static int DefGrowthPerLevelup = 1;
	public static int AgiGrowthPerLevelup = 1;
	public static int WisGrowthPerLevelup = 1;

	/// <summary>
	/// Counts used for a newly created game.
	/// </summary>
	public static int DefaultNumberOfDungeon = 2;
	public static int DefaultNumberOfItem = 25;
	public static int DefaultNumberOfMonster = 10;
}
