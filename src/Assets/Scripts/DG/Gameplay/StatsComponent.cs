/*
 * Holds an item's combat and layout stats. One InitStats overload exists for each data kind
 * (building, pit, rubble, unit, projectile). Each overload sets ownerId, copies only the fields
 * its data supplies and then raises StatsChanged. Fields that an overload does not write keep
 * their earlier values. AddHealth and RemoveHealth keep health within 0..maxHealth. LevelUp raises
 * level up to maxLevel and fires LevelUpped. It does not reload the per-level stats, so a listener
 * or a new InitStats call has to do that.
 */
using System;
using DG.VO;
using UnityEngine;

namespace DG.Gameplay
{
    public class StatsComponent : BaseItemComponent
    {
        public string ownerId;

        public float health;
        public float maxHealth;

        public int level;
        public int maxLevel;

        public int damage;
        public int AOE;
        public float rate;
        public float attackDelay;

        public int size;
        public int detectionRange;
        public int attackRange;
        public int blindRange;

        public int housingSpace;
        public int speed;

        public Vector3 targetOffset;

        public Resource resourceId;
        public OffensiveTarget offensiveTarget;
        public AttackType attackType;
        public MovementType movementType;
        public BuildingCategory targetBuildingCategory;

        public event EventHandler LevelUpped;
        public event EventHandler StatsChanged;

        protected override void InitComponent()
        {
        }

        public void AddHealth(float value)
        {
            // Caps at maxHealth. Example: with maxHealth 100 and health 90, AddHealth(20) gives
            // 100.
            this.health = Mathf.Min(this.maxHealth, this.health + value);
        }

        public void RemoveHealth(float value)
        {
            // Floors at 0. Example: with health 30, RemoveHealth(50) gives 0.
            this.health = Mathf.Max(0, this.health - value);
        }

        public void LevelUp()
        {
            // At maxLevel nothing changes and no LevelUpped event is raised.
            if (this.level < this.maxLevel)
            {
                this.level++;

                if (this.LevelUpped != null)
                {
                    this.LevelUpped(this, EventArgs.Empty);
                }
            }
        }

        public void InitStats(BuildingVO buildingData, int level, string ownerId)
        {
            this.ownerId = ownerId;

            this.level = level;
            // The level is used directly as a 0-based index into Levels, so it must lie in
            // 0..Length-1 or an IndexOutOfRangeException is thrown. With 3 level entries, maxLevel
            // becomes 2.
            this.maxHealth = buildingData.Levels[level].Health;
            this.health = this.maxHealth;
            this.maxLevel = buildingData.Levels.Length - 1;

            this.size = buildingData.Size;
            this.damage = buildingData.Levels[level].Damage;
            this.AOE = buildingData.AOE;
            this.rate = (float)buildingData.Levels[level].Rate;
            this.attackDelay = (float)buildingData.Levels[level].AttackDelay;
            this.detectionRange = buildingData.Levels[level].DetectionRange;
            this.attackRange = buildingData.Levels[level].AttackRange;
            this.blindRange = buildingData.Levels[level].BlindRange;

            // Integer ids are cast to enums without a check, and C# allows values that match no
            // defined member.
            this.resourceId = (Resource)buildingData.ResourceId;
            this.attackType = (AttackType)buildingData.AttackType;

            this.RaiseStatsChanged();
        }

        /// <summary>
        /// Pits set only size and resource. Health, level and combat fields keep their previous
        /// values.
        /// </summary>
        public void InitStats(PitVO pitData, string ownerId)
        {
            this.ownerId = ownerId;

            this.size = pitData.Size;
            this.resourceId = (Resource)pitData.ResourceId;

            this.RaiseStatsChanged();
        }

        public void InitStats(RubbleVO rubbleData, string ownerId)
        {
            this.ownerId = ownerId;

            this.size = rubbleData.Size;

            this.RaiseStatsChanged();
        }

        public void InitStats(UnitVO unitData, int level, string ownerId)
        {
            this.ownerId = ownerId;

            this.level = level;
            this.maxHealth = unitData.Levels[level].Health;
            this.health = this.maxHealth;
            this.maxLevel = unitData.Levels.Length - 1;

            this.damage = unitData.Levels[level].Damage;
            this.AOE = unitData.AOE;
            this.rate = (float)unitData.Levels[level].Rate;
            this.attackDelay = (float)unitData.Levels[level].AttackDelay;
            // Units always occupy a single cell, whatever their data says.
            this.size = 1;
            this.attackRange = unitData.Levels[level].AttackRange;
            this.housingSpace = unitData.HousingSpace;
            this.detectionRange = unitData.Levels[level].DetectionRange;
            this.speed = unitData.Levels[level].Speed;

            this.offensiveTarget = (OffensiveTarget)unitData.OffensiveTarget;
            this.attackType = (AttackType)unitData.AttackType;
            this.movementType = (MovementType)unitData.MovementType;
            this.targetBuildingCategory = (BuildingCategory)unitData.TargetBuildingCategory;

            this.RaiseStatsChanged();
        }

        public void InitStats(ProjectileVO projectileData, string ownerId)
        {
            this.ownerId = ownerId;

            this.speed = projectileData.Speed;
            // TargetOffset must hold at least three numbers, read as x, y and z.
            this.targetOffset = new Vector3((float)projectileData.TargetOffset[0], (float)projectileData.TargetOffset[1], (float)projectileData.TargetOffset[2]);

            this.RaiseStatsChanged();
        }

        private void RaiseStatsChanged()
        {
            // The null check skips raising the event when nothing is subscribed.
            if (this.StatsChanged != null)
            {
                this.StatsChanged(this, EventArgs.Empty);
            }
        }
    }
}
