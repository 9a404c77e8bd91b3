/*
 * Works out combat numbers: damage, hit and critical results for attacks between the player and a
 * monster, and the player's stat totals with equipment added. The three methods that return
 * CalcDamageResult pick an attack and defense pair, scale attack by 0.9375 to the power of
 * defense, roll a hit against an agility-based rate, then roll a critical. Equipment lookups read
 * the shared PlayManager.PlayingData.Inventory, so it must be loaded before any call, and every
 * roll draws from Ex.Random().
 */
using System;
using System.Linq;
using GALTETOR.Play;
using UnityEngine;

namespace GALTETOR.DataModels
{
    public static class Calculate
    {
        public static CalcDamageResult CalcDamageToMonster(PlayerModel p, MonsterModel m)
        {
            int ap = 0, dp = 0;

            InventoryItemModel weapon = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedWeaponId);

            // A Magic weapon pits total Wis against the monster's Wis; any other weapon, or none,
            // pits total Atk against its Def.
            if (weapon != null && weapon.Item.AttackType == AttackType.Magic)
            {
                ap = PlayerWis(p);
                dp = m.Wis;
            }
            else
            {
                ap = PlayerAtk(p);
                dp = m.Def;
            }
            // Each defense point cuts damage by 6.25% multiplicatively: ap 100 against dp 16 gives
            // 100 * 0.356 = 35.6, which is truncated to 35 at the return; a negative dp raises
            // damage.
            float calc = ap * Mathf.Pow(0.9375f, dp);

            // The agility ratio is taken in float, so a slower monster is still missed now and then.
            // Equal agility gives 1, which halves the basic miss chance: 95 at a basic rate of 90.
            float hitRate = 100f - (100f - Define.BasicHitRatePlayer) * (1f + (float)m.Agi / p.Agi - 1f) / 2f;
            int hitrand = Ex.Random().Next(0, 100) + 1;

            if (weapon != null && weapon.Item.AttackType == AttackType.Magic)
            {
                // The roll is still drawn first, so the random sequence advances the same way;
                // forced to 0, a magic attack misses only if hitRate is below 0, which at a basic
                // rate of 90 needs over 20 times the player's Agi.
                hitrand = 0;
            }

            // The roll runs 1 to 100, so at hitRate 95 the rolls 96 to 100 miss.
            if (hitrand > hitRate)
            {
                return new CalcDamageResult(0, false, true);
            }

            // クリティカルか計算
            bool critical = false;
            int randomC = Ex.Random().Next(0, 100) + 1;

            // With the same 1 to 100 roll, Define.CriticalRate acts as a percent chance; the
            // multiplier is applied before the int truncation.
            if (randomC <= Define.CriticalRate)
            {
                calc *= Define.CriticalDamageRate;
                critical = true;
            }

            return new CalcDamageResult((int)calc, critical, false);
        }

        public static CalcDamageResult CalcDamageToPlayer(PlayerModel p, MonsterModel m)
        {
            // Normal monsters use Atk against the player's total Def; any other type uses Wis
            // against total Wis, and only Magic skips the hit roll below.
            int ap = m.AttackType == AttackType.Normal ? m.Atk : m.Wis;
            int dp = m.AttackType == AttackType.Normal ? PlayerDef(p) : PlayerWis(p);

            float calc =  ap * Mathf.Pow(0.9375f, dp);

            float hitRate = 100f - (100f - Define.BasicHitRateMonster) * (1f + (float)m.Agi / p.Agi - 1f) / 2f;
            int hitrand = Ex.Random().Next(0, 100) + 1;

            if (m.AttackType == AttackType.Magic)
            {
                hitrand = 0;
            }

            if (hitrand > hitRate)
            {
                return new CalcDamageResult(0, false, true);
            }

            // クリティカルか計算
            bool critical = false;
            int randomC = Ex.Random().Next(0, 100) + 1;

            if (randomC <= Define.CriticalRate)
            {
                calc *= Define.CriticalDamageRate;
                critical = true;
            }

            return new CalcDamageResult((int)calc, critical, false);
        }

        public static int CalcBookDamageToMonster(PlayerModel p, MonsterModel m, int book)
        {
            // No hit or critical roll here: Wis 10 plus book 20 against monster Wis 0 deals 30.
            int ap = PlayerWis(p) + book;
            int dp = m.Wis;

            float calc = ap * Mathf.Pow(0.9375f, dp);
            return (int)calc;
        }

        public static CalcDamageResult CalcArrowDamageToMonster(PlayerModel p, MonsterModel m, ItemModel arrow)
        {
            int ap = 0, dp = 0;
            // Only the player's base Wis or Atk is used, without equipment, and magic arrows still
            // roll to hit, unlike magic weapons.
            if (arrow.AttackType == AttackType.Magic)
            {
                ap = p.Wis;
                dp = m.Wis;
            }
            else
            {
                ap = p.Atk;
                dp = m.Def;
            }
            float calc = ap * Mathf.Pow(0.9375f, dp);

            float hitRate = 100f - (100f - Define.BasicHitRatePlayer) * (1f + (float)m.Agi / p.Agi - 1f) / 2f;
            int hitrand = Ex.Random().Next(0, 100) + 1;

            // ミスか計算
            if (hitrand > hitRate)
            {
                return new CalcDamageResult(0, false, true);
            }

            // クリティカルか計算
            bool critical = false;
            int randomC = Ex.Random().Next(0, 100) + 1;

            if (randomC <= Define.CriticalRate)
            {
                calc *= Define.CriticalDamageRate;
                critical = true;
            }

            return new CalcDamageResult((int)calc, critical, false);
        }

        public static int PlayerAtk(PlayerModel p)
        {
            // Adds the Atk of each equipped weapon, shield and accessory found by UniqueId; an
            // empty slot or unmatched id makes FirstOrDefault return null and adds nothing.
            // PlayerDef, PlayerAgi and PlayerWis repeat this for their stats.
            int val = p.Atk;

            InventoryItemModel weapon = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedWeaponId);
            InventoryItemModel shield = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedShieldId);
            InventoryItemModel accesary = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedAccessoryId);

            if (weapon != null)
            {
                val += weapon.Atk;
            }

            if (shield != null)
            {
                val += shield.Atk;
            }

            if (accesary != null)
            {
                val += accesary.Atk;
            }

            return val;
        }

        public static int PlayerDef(PlayerModel p)
        {
            int val = p.Def;

            InventoryItemModel weapon = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedWeaponId);
            InventoryItemModel shield = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedShieldId);
            InventoryItemModel accesary = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedAccessoryId);

            if (weapon != null)
            {
                val += weapon.Def;
            }

            if (shield != null)
            {
                val += shield.Def;
            }

            if (accesary != null)
            {
                val += accesary.Def;
            }

            return val;
        }

        public static int PlayerAgi(PlayerModel p)
        {
            int val = p.Agi;

            InventoryItemModel weapon = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedWeaponId);
            InventoryItemModel shield = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedShieldId);
            InventoryItemModel accesary = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedAccessoryId);

            if (weapon != null)
            {
                val += weapon.Agi;
            }

            if (shield != null)
            {
                val += shield.Agi;
            }

            if (accesary != null)
            {
                val += accesary.Agi;
            }

            return val;
        }

        public static int PlayerWis(PlayerModel p)
        {
            int val = p.Wis;

            InventoryItemModel weapon = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedWeaponId);
            InventoryItemModel shield = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedShieldId);
            InventoryItemModel accesary = PlayManager.PlayingData.Inventory.FirstOrDefault(x => x.UniqueId == p.EquippedAccessoryId);

            if (weapon != null)
            {
                val += weapon.Wis;
            }

            if (shield != null)
            {
                val += shield.Wis;
            }

            if (accesary != null)
            {
                val += accesary.Wis;
            }

            return val;
        }


    }
}
