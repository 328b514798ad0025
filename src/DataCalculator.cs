/*
 * Computes game numbers from the current user's data, DataManager tables and game-script config
 * values. It covers squad totals, per-character combat stats, hit damage and critical rolls,
 * weighted random picks, drop counts and challenge counts. Common's squad totals walk the squad
 * array, skip zero ids and call the per-character methods in Character, passing prebuilt passive
 * and relic totals where they have them. Common.skillStat and Character.skillStat are shared
 * static scratch objects that each Init call overwrites, so a value must be read before anything
 * reinitialises it. All methods are static and read global state such as
 * UserDataAccessor.currentUser and the BattleManager state, so results depend on battle mode and
 * squad entry.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DataCalculator
{
    #region Common

    /// <summary>
    /// Squad-wide aggregates and general helpers. Most of them loop over
    /// UserDataAccessor.currentUser.squad, where a zero id marks an empty slot, and defer the
    /// per-member maths to DataCalculator.Character.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Maps a stage number to a field in blocks of ten, capped at the DataManager's maximum.
        /// Stage 25 gives 25/10+1 = 3. Stage 20 hits the multiple-of-ten branch and gives 2, so
        /// stages 11 to 20 share field 2. Stage 0 gives 0.
        /// </summary>
        public static int GetFieldNum(int stage)
        {
            int fieldNum = (stage / 10) + 1;
            // Without this, every tenth stage would count as the first stage of the next field,
            // because integer division already rolls 20/10 over to 2 before the +1.
            if (stage % 10 == 0)
                fieldNum = stage / 10;

            if (fieldNum >= MonoSingleton<DataManager>.Instance.GetMaxFieldNum())
                fieldNum = MonoSingleton<DataManager>.Instance.GetMaxFieldNum();

            return fieldNum;
        }

        #region 딜M

        /// <summary>
        /// Holds the last squad total from GetAttackDamage. It is reset at the start of each call,
        /// so it never carries over between calls. It is separate from Character's own ad field.
        /// </summary>
        private static double ad = 0;

        /// <summary>
        /// Sums Character.GetAD over the filled squad slots. EJob.None counts every member; any
        /// other job counts only members whose table job matches. No totals are passed, so each
        /// GetAD call rebuilds the relic total and, for entered characters, the passive total
        /// itself.
        /// </summary>
        public static double GetAttackDamage (EJob job=EJob.None)
        {
            ad = 0;

            #region ver_2
            for(int i=0;i< UserDataAccessor.currentUser.squad.Length;i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                // A zero id is an empty squad slot. Skipping it keeps GetCharacterInfo from being
                // asked for an id that has no character.
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
                CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
                // The default EJob.None short-circuits the filter. For example,
                // GetAttackDamage(EJob.Mage) adds only mages, including the equipment attack GetAD
                // gives them even though their base stays zero.
                if (job == EJob.None || job == data.job)
                    ad += DataCalculator.Character.GetAD(id);
            }
            #endregion

            return ad;
        }
        private static double md = 0;

        /// <summary>
        /// Same loop as GetAttackDamage, summing Character.GetMD instead. For a character whose
        /// attack type is not MD, GetMD starts from a zero base, but equipment attack and the
        /// Spirit kill-count bonus still count.
        /// </summary>
        public static double GetMagicDamage(EJob job=EJob.None)
        {
            md = 0;

            #region ver_2
            for (int i = 0; i<UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
                CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);

                if(job==EJob.None || job == data.job)
                    md += DataCalculator.Character.GetMD(info.id);
            }
            #endregion

            return md;
        }

        private static double tap = 0;

        /// <summary>
        /// Builds the passive and relic totals once before the loop and hands them to each GetTap
        /// call. Each member therefore doesn't rebuild them, which GetAttackDamage and
        /// GetMagicDamage do.
        /// </summary>
        public static double GetTapDamage(EJob job=EJob.None)
        {
            tap = 0;

            #region ver_2
            SkillStat totalPassiveSkillStat_ = DataCalculator.Common.GetTotalPassiveSkillStat();
            SkillStat totalRelicSkillStat_ = DataCalculator.Common.GetTotalRelicSkillStat();
            for (int i = 0; i<UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
                CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);

                if (job == EJob.None || job == data.job)
                    tap += DataCalculator.Character.GetTap(info.id, totalPassiveSkillStat_, totalRelicSkillStat_);
            }
            #endregion

            return tap;
        }

        private static double value = 0;

        private static double ac = 0;

        /// <summary>
        /// Squad armour total filtered by job. The passive and relic totals are built once here and
        /// reused by each Character.GetAC call in the loop.
        /// </summary>
        public static double GetAC(EJob job=EJob.None)
        {
            ac = 0;

            #region ver_2
            SkillStat totalPassiveSkillStat_ = GetTotalPassiveSkillStat();
            SkillStat totalRelicSkillStat_ = GetTotalRelicSkillStat();

            for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
                CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);

                if (job == EJob.None || job == data.job)
                    ac += DataCalculator.Character.GetAC(info.id, totalPassiveSkillStat_, totalRelicSkillStat_);
            }
            #endregion

            return ac;
        }

        private static double mr = 0;

        /// <summary>
        /// Squad magic-resist total, built the same way as GetAC, with shared passive and relic
        /// totals passed to every member's Character.GetMR call.
        /// </summary>
        public static double GetMR(EJob job=EJob.None)
        {
            mr = 0;

            #region ver_2
            SkillStat totalPassiveSkillStat_ = GetTotalPassiveSkillStat();
            SkillStat totalRelicSkillStat_ = GetTotalRelicSkillStat();
            for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
                CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
                if (job == EJob.None || job == data.job)
                    mr += DataCalculator.Character.GetMR(info.id, totalPassiveSkillStat_, totalRelicSkillStat_);
            }
            #endregion

            return mr;
        }
        private static double hp = 0;

        /// <summary>
        /// Squad HP total filtered by job. Character.GetHP is called without totals, so every
        /// member rebuilds the relic total, and the passive total when the member is entered.
        /// </summary>
        public static double GetHP(EJob job=EJob.None)
        {
            hp = 0;
            #region ver_2
            for (int i = 0; i<UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
                CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
                if (job == EJob.None || job == data.job)
                hp += DataCalculator.Character.GetHP(info.id);
                
            }
            #endregion

            return hp;
        }

        
        /// <summary>
        /// Integer squad critical total. For each filled slot it adds the member's own critical,
        /// then a job-based share of it taken from the passive total. After the loop it adds the
        /// squad-wide passive and relic critical once. All arithmetic is int, so fractional shares
        /// are dropped.
        /// </summary>
        public static int GetCritical()
        {
            int value = 0;
            SkillStat totalPassiveSkillStat_ = DataCalculator.Common.GetTotalPassiveSkillStat();
            SkillStat totalRelicSkillStat_ = DataCalculator.Common.GetTotalRelicSkillStat();
            for (int i = 0; i<UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);

                value += DataCalculator.Character.GetCritical(info.id);

                skillStat.Init(info.id);
                #region ver_2
                CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
                ESkillStat target = ESkillStat.Critical;
                int tempValue = 0;
                switch (data.job)
                {
                    case EJob.Tanker:
                        // The job bonus is a percentage of the member's own critical, truncated by
                        // integer division. For example, critical 15 with an AllyTanker critical
                        // of 20 adds 15*20/100 = 3.
                        tempValue+= DataCalculator.Character.GetCritical(info.id) * totalPassiveSkillStat_.GetValue(ESkillTarget.AllyTanker, target) / 100;
                        break;
                    case EJob.Warrior:
                        tempValue += DataCalculator.Character.GetCritical(info.id) * totalPassiveSkillStat_.GetValue(ESkillTarget.AllyWarrior, target) / 100;
                        break;
                    case EJob.Mage:
                        tempValue += DataCalculator.Character.GetCritical(info.id) * totalPassiveSkillStat_.GetValue(ESkillTarget.AllyMage, target) / 100;
                        break;
                    case EJob.Ranger:
                        tempValue += DataCalculator.Character.GetCritical(info.id) * totalPassiveSkillStat_.GetValue(ESkillTarget.AllyRanger, target) / 100;
                        break;
                    case EJob.Priest:
                        tempValue += DataCalculator.Character.GetCritical(info.id) * totalPassiveSkillStat_.GetValue(ESkillTarget.AllyPriest, target) / 100;
                        break;
                }
                // Jobs outside the five cases leave tempValue at 0, so such members get only their
                // own critical.
                value += tempValue;
                #endregion
            }
            // Squad-target critical bonuses are flat additions applied once for the whole squad,
            // not once per member.
            value+=totalPassiveSkillStat_.GetValue(ESkillTarget.Squad, ESkillStat.Critical)+totalRelicSkillStat_.GetValue(ESkillTarget.Squad, ESkillStat.Critical);
            return value;
        }

        /// <summary>
        /// Adds up the skill stats of every filled squad slot into a new SkillStat. The shared
        /// Common.skillStat is reinitialised for each member, so its contents after this call
        /// belong to the last filled slot. With an empty squad the fresh SkillStat is returned
        /// unchanged.
        /// </summary>
        public static SkillStat GetTotalPassiveSkillStat()
        {
            SkillStat totalSkillStat_ = new SkillStat();
            #region ver_2
            for (int i = 0; i<UserDataAccessor.currentUser.squad.Length; i++)
            {
                uint id = UserDataAccessor.currentUser.squad[i];
                if (id == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);

                // Init overwrites the shared scratch object. The next line must fold it into the
                // total before the following iteration replaces it.
                skillStat.Init(info.id);

                totalSkillStat_ += skillStat;
            }
            #endregion
            return totalSkillStat_;
        }

        

        /// <summary>
        /// Builds the relic total from every entry of the user's relic list. The fresh SkillStat is
        /// flagged with SetRelic(true) before anything is added, and an empty list returns just
        /// that flagged object. Common.skillStat is reused as scratch for each relic.
        /// </summary>
        public static SkillStat GetTotalRelicSkillStat()
        {
            SkillStat totalSkillStat_ = new SkillStat();
            totalSkillStat_.SetRelic(true);
            #region ver_2
            for (int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++)
            {
                Relic relic = UserDataAccessor.currentUser.relicList[i];
                skillStat.InitRelic(relic.dbNum);
                totalSkillStat_ += skillStat;
            }
            #endregion
            return totalSkillStat_;
        }

        /// <summary>
        /// Returns a newly constructed EquipmentOption with nothing added, so callers get whatever
        /// the EquipmentOption constructor sets up.
        /// </summary>
        public static EquipmentOption GetTotalEquipmentOption()
        {
            EquipmentOption option=new EquipmentOption();

            return option;
        }
        #endregion

        #region Reward

        /// <summary>
        /// Counts reward drops from how far through the field's waves the user is. The field number
        /// is first capped at the maximum, then progress is turned into a 0 to 100 percentage and
        /// checked against thresholds of 0, 10, 30, 50, 70 and 100. That gives between 1 and 6
        /// drops.
        /// </summary>
        public static int GetDropItemCount(int fieldNum, int offset = 0)
        {
            if (fieldNum >= MonoSingleton<DataManager>.Instance.GetMaxFieldNum())
                fieldNum = MonoSingleton<DataManager>.Instance.GetMaxFieldNum();
            FIELD_DATA data = MonoSingleton<DataManager>.Instance.GetFieldData(fieldNum);
            StageInfo stageInfo = UserDataAccessor.currentUser.GetStageInfo(fieldNum);
            // The float cast keeps the division from truncating. For example, currentWave 7,
            // offset 0 and waveCount 20 give 35 after the clamp and int cast. The offset lets a
            // caller count waves ahead of or behind the stored one.
            int progress = (int)Mathf.Clamp((float)(stageInfo.currentWave + offset) / (int)data.waveCount * 100, 0, 100);
            // Writes to the Unity console on every call.
            Debug.Log("Progress " + progress + ", " + stageInfo.currentWave + ", " + offset);
            int dropItemCount = 0;
            // Progress is clamped to at least 0, so this branch is always taken and every call
            // yields at least one drop.
            if (progress >= 0)
                dropItemCount++;
            if (progress >= 10)
                dropItemCount++;
            if (progress >= 30)
                dropItemCount++;
            if (progress >= 50)
                dropItemCount++;
            if (progress >= 70)
                dropItemCount++;
            if (progress >= 100)
                dropItemCount++;
            return dropItemCount;
        }
        #endregion

        #region Random Choice
        /// <summary>
        /// Weighted random pick. Each entry's weight is its share of the total, and a roll r from 1
        /// to total is walked down the array. The return value is the chosen index, or -1 if none
        /// is chosen, as with an empty array.
        /// </summary>
        public static int GetRandomIndex(int[] rate)
        {
            int result = -1;
            int total = 0;
            for (int i = 0; i < rate.Length; i++)
                total += rate[i];

            // Unity's int Range excludes its upper bound, so total+1 makes r run from 1 to total
            // inclusive. Zero-weight entries can then never be picked.
            int r = UnityEngine.Random.Range(1, total + 1);
            for (int i = 0; i < rate.Length; i++)
            {
                // Example with weights {50,30,20} and r = 65. Entry 0 fails since 50 < 65, and r
                // drops to 15. Entry 1 passes since 30 >= 15, so index 1 is returned. Any r from
                // 51 to 80 lands on index 1.
                if (rate[i] >= r)
                {
                    result = i;
                    break;
                }
                r -= rate[i];
            }
            return result;
        }

        /// <summary>
        /// Same weighted pick over ObscuredInt weights, which convert implicitly to int when summed
        /// and compared.
        /// </summary>
        public static int GetRandomIndex(ObscuredInt[] rate)
        {
            int result = -1;
            int total = 0;
            for (int i = 0; i < rate.Length; i++)
                total += rate[i];

            int r = UnityEngine.Random.Range(1, total + 1);
            for (int i = 0; i < rate.Length; i++)
            {
                if (rate[i] >= r)
                {
                    result = i;
                    break;
                }
                r -= rate[i];
            }
            return result;
        }


        /// <summary>
        /// Same weighted pick over a List&lt;int&gt; of weights.
        /// </summary>
        public static int GetRandomIndex(List<int> rate)
        {
            int result = -1;
            int total = 0;
            for (int i = 0; i < rate.Count; i++)
                total += rate[i];

            int r = UnityEngine.Random.Range(1, total + 1);
            for (int i = 0; i < rate.Count; i++)
            {
                if (rate[i] >= r)
                {
                    result = i;
                    break;
                }
                r -= rate[i];
            }
            return result;
        }

        /// <summary>
        /// Percentage roll. r runs from 1 to 100, so a rate of 30 succeeds on 30 of the 100
        /// outcomes. A rate of 0 or less never succeeds, and 100 or more always does.
        /// </summary>
        public static bool GetRandomSuccess(int rate)
        {
            int r = UnityEngine.Random.Range(1, 101);
            if (rate >= r)
                return true;
            return false;
        }
        #endregion

        #region UpGrade
        /// <summary>
        /// Success percentage by how many grades the upgrade jumps. A jump of 0 or less gives 100,
        /// then 1 gives 50, 2 gives 25, 3 gives 10, 4 gives 5, and anything larger gives 2. For
        /// example, going from grade 3 to grade 5 returns 25.
        /// </summary>
        public static int GetGuardianUpgradeRate(int targetGrade, int grade)
        {
            int value = targetGrade - grade;
            if (value <= 0)
                return 100;
            else if (value == 1)
                return 50;
            else if (value == 2)
                return 25;
            else if (value == 3)
                return 10;
            else if (value == 4)
                return 5;
            else
                return 2;
        }
        #endregion

        #region Feather
        public static int GetFeatherLevel()
        {
            return UserDataAccessor.currentUser.featherPassiveLevel;
        }
        #endregion

        #region Soul
        /// <summary>
        /// Turns the squad's combined soul level into a step count using the config ratio. The
        /// result is the number of whole ratio steps that fit in the total.
        /// </summary>
        public static int GetSoulLevel()
        {
            int totalSoulLevel = 0;
            // float.Parse follows the current culture and throws if the config text isn't a
            // number.
            float ratio = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SoulP.Skill_LvRatio"));
            for(int i=0;i< UserDataAccessor.currentUser.squad.Length;i++)
            {
                if (UserDataAccessor.currentUser.squad[i] == 0)
                    continue;
                CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(UserDataAccessor.currentUser.squad[i]);
                // Each member's soul level is truncated to int before summing.
                totalSoulLevel += (int)info.soulLevelValue;
            }

            int value = 0;
            // Counts up while (int)((value+1)*ratio) stays at or below the total. With ratio 10
            // and total 35, the checks are 10, 20, 30 and then 40, which breaks, so the result is
            // 3. The loop stops only if ratio is positive, or if the total is negative.
            while (true)
            {
                if ((int)(value*ratio+ratio) > totalSoulLevel)
                    break;
                value++;
            }
            return value;
        }
        #endregion

        #region Relic

        /// <summary>
        /// Relic point drop bonus from the squad-target entries of both the relic and passive
        /// totals, summed.
        /// </summary>
        public static int GetRelicPointDrop()
        {
            SkillStat totalPassiveSkillStat_ = DataCalculator.Common.GetTotalPassiveSkillStat();
            SkillStat totalRelicSkillStat_ = DataCalculator.Common.GetTotalRelicSkillStat();
            return totalRelicSkillStat_.GetValue(ESkillTarget.Squad, ESkillStat.RelicPointDrop) + totalPassiveSkillStat_.GetValue(ESkillTarget.Squad, ESkillStat.RelicPointDrop);
        }

        #endregion

        /// <summary>
        /// Scratch SkillStat shared by Common's methods. GetTotalPassiveSkillStat and
        /// GetTotalRelicSkillStat both overwrite it, so anything read from it is valid only until
        /// the next of those calls.
        /// </summary>
        public static SkillStat skillStat = new SkillStat();

    }
    #endregion

    #region Hero

    /// <summary>
    /// Per-character stat formulas keyed by character id. Each looks up CharacterInfo from the
    /// current user and CHARACTER_DATA from the DataManager by the info's dbNum.
    /// </summary>
    public class Character
    {
        /// <summary>
        /// Character's own scratch SkillStat, separate from Common.skillStat. Because of that, the
        /// Common total builders called inside these methods don't overwrite the self stats read
        /// after Init here.
        /// </summary>
        public static SkillStat skillStat = new SkillStat();

        #region Character Combat value
        private static double attack=0;

        private static double ad = 0;

        private static double hp = 0;

        /// <summary>
        /// Final HP of one character. The steps are: a table base grown by level and soul level, an
        /// upgrade percentage, equipment HP scaled by soul level, and then a single percentage
        /// increase summing the self skill with passive and relic bonuses. The result is truncated
        /// to a whole number. Null totals make the method build its own.
        /// </summary>
        public static double GetHP(uint id, SkillStat totalSkillStat_ = null, SkillStat totalRelicStat_=null)
        {
            hp = 0;

            double value = 0;
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;
            // Raid and forgotten-dungeon battles drop the level term, so only soul level grows the
            // base there. Each term is cast to int separately before adding.
            if(MonoSingleton<BattleManager>.Instance.state== BattleState.BattleRaid || MonoSingleton<BattleManager>.Instance.state == BattleState.BattleForgottenDungeon)
                value = (int)data.hp + (int)(data.hpRatio * ((int)info.soulLevelValue - 1));
            else
                value = (int)data.hp + (int)(data.hpRatio * (level - 1)) + (int)(data.hpRatio * ((int)info.soulLevelValue - 1));
            // Upgrade bonus in percent, with the config value truncated to int. For example, base
            // 500, upgrade 2 and KnightUpValue 5 give 500*2*5/100 = 50, for 550.
            value += value * info.upgrade * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpValue")) / 100;

            #region Equipment
            EquipmentStat es = new EquipmentStat();
            es.Init(id);
            // Equipment HP is multiplied by the truncated soul level, not by the character level.
            value += es.GetHP() * (int)info.soulLevelValue;
            #endregion

            skillStat.Init(info.id);

            SkillStat totalRelicSkillStat_sub = totalRelicStat_ == null ? DataCalculator.Common.GetTotalRelicSkillStat() : totalRelicStat_;
            double passiveValue = 0;
            // Passive and relic job and squad bonuses apply only when the character is entered.
            // Otherwise only the self skill percentage below is used.
            if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
            {
                SkillStat totalSkillStat = totalSkillStat_==null ?DataCalculator.Common.GetTotalPassiveSkillStat() : totalSkillStat_;
                ESkillStat target = ESkillStat.Hp;
                switch (data.job)
                {
                    case EJob.Tanker:
                        passiveValue += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        passiveValue += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        passiveValue += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        passiveValue += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        passiveValue += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        passiveValue += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        passiveValue += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        passiveValue += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        passiveValue += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        passiveValue += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }
                passiveValue +=totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Hp);
                passiveValue += totalRelicSkillStat_sub.GetValue(ESkillTarget.Squad, ESkillStat.Hp);
            }
            // All percentages apply to the same pre-bonus value, so they add rather than compound.
            // For example, 1000 with a self bonus of 10 and passives of 15 gives 1000+100+150 =
            // 1250.
            value = value + value * skillStat.GetValue(ESkillTarget.Self, ESkillStat.Hp) / 100 + value * passiveValue / 100;
            value = System.Math.Truncate(value);

            hp = value;
            return hp;
        }

        /// <summary>
        /// Chooses GetAD for AD characters and GetMD for all others, passing the optional totals
        /// through.
        /// </summary>
        public static double GetAttack(uint id, SkillStat totalSkillStat_ = null, SkillStat totalRelicStat_ = null)
        {
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            if (data.attackType == EAttackType.AD)
                return GetAD(id, totalSkillStat_, totalRelicStat_);
            else
                return GetMD(id, totalSkillStat_, totalRelicStat_);
        }

        /// <summary>
        /// Physical attack of one character. The base applies only to AD characters. Upgrade and
        /// soul-scaled equipment come next, and then one percentage made of self skill, warrior job
        /// skill level, play-mode skill, squad soul level and, if entered, passive and relic
        /// bonuses. A Spirit skill kill-count bonus is added last, and the total is truncated.
        /// </summary>
        public static double GetAD(uint id, SkillStat totalSkillStat_ = null, SkillStat totalRelicStat_=null)
        {
            ad = 0;
          
            double value = 0;
            double v_Ratio = 0;
            SkillStat totalRelicSkillStat_sub = totalRelicStat_ == null ? DataCalculator.Common.GetTotalRelicSkillStat() : totalRelicStat_;
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;

            // For a non-AD character the base stays 0, so the upgrade and percentage steps add
            // nothing, but equipment attack and the Spirit bonus still add to it.
            if (data.attackType == EAttackType.AD)
            {
                if (MonoSingleton<BattleManager>.Instance.state == BattleState.BattleRaid || MonoSingleton<BattleManager>.Instance.state == BattleState.BattleForgottenDungeon)
                    value = (int)data.attack + (int)(data.attackRatio * ((int)info.soulLevelValue - 1));
                else
                    value = (int)data.attack + (int)(data.attackRatio * (level - 1)) + (int)(data.attackRatio * ((int)info.soulLevelValue - 1));
            }
            // Same upgrade percentage as GetHP. It multiplies the current value, so a zero base
            // stays zero.
            value += value * info.upgrade * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpValue")) / 100;

            #region Equipment
            EquipmentStat es = new EquipmentStat();
            es.Init(id);
            value += es.GetAttack() * (int)info.soulLevelValue;
            #endregion

            skillStat.Init(info.id);
            // Squad soul steps from Common.GetSoulLevel times the value ratio, used as a
            // percentage. For example, 3 steps at a ratio of 2 add 6 percent.
            double soulLevel = DataCalculator.Common.GetSoulLevel()*float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SoulP.Skill_ValueRatio"));
            v_Ratio+=skillStat.GetValue(ESkillTarget.Self, ESkillStat.Attack);

            int jLvWarrior=MonoSingleton<BattleManager>.Instance.GetJobSkillLevel(EJob.Warrior);
            // The warrior job-skill level comes from the BattleManager. A level of 0 skips the
            // table lookup, and only AD characters receive it.
            if(data.attackType== EAttackType.AD && jLvWarrior > 0)
            {
                JOB_SKILL_DATA jobSkillData = MonoSingleton<DataManager>.Instance.GetJobSkillData(EJob.Warrior, jLvWarrior);
                v_Ratio += jobSkillData.value;
            }

            PLAY_MODE_SKILL_DATA playSkillData = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);
            // The play-mode skill counts only when its stat type is Attack. It adds value plus
            // ratio for each mode level above 1; at mode level 1 only value counts.
            if(playSkillData.type == ESkillStat.Attack)
                v_Ratio +=playSkillData.value + playSkillData.ratio * (UserDataAccessor.currentUser.modeLevel - 1);

            v_Ratio += soulLevel;
            if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
            {
                SkillStat totalSkillStat = totalSkillStat_ == null ? DataCalculator.Common.GetTotalPassiveSkillStat() : totalSkillStat_;
                ESkillStat target =ESkillStat.Attack;
                switch (data.job)
                {
                    case EJob.Tanker:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }
                if (data.attackType == EAttackType.AD)
                {
                    v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyAD, ESkillStat.Attack);
                    v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyAD, ESkillStat.Attack);
                }
                v_Ratio += totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Attack);
                v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.Squad, ESkillStat.Attack);
            }
            
            // One combined percentage. For example, value 1000 with self 10, job skill 20 and soul
            // 5 makes v_Ratio 35, giving 1350.
            value += value * v_Ratio / 100;


            #region Skill Attack

            SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(info.activeSkill);

            // The Spirit skill adds a flat amount per kill after the percentage step, so bonuses
            // don't scale it. The per-kill amount is a config value chosen by skill level 1, 2 or
            // 3; other levels add nothing.
            if (skillData.skillID == (int)ESkillID.Spirit)
            {
                if(skillData.skillLevel==1)
                    value += ((int)info.killCountValue * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpuitSkill1Value")));
                else if (skillData.skillLevel == 2)
                    value+= ((int)info.killCountValue * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpuitSkill2Value")));
                else if (skillData.skillLevel == 3)
                    value+= ((int)info.killCountValue * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpuitSkill3Value")));
            }
            #endregion
            // Truncation drops the fraction toward zero, so the result is a whole number.
            value = System.Math.Truncate(value);
            ad = value;
            return ad;
        }

        private static double md = 0;

        /// <summary>
        /// Magic attack of one character, mirroring GetAD. The base applies only to MD characters,
        /// the job skill comes from the mage level, and the ally bonus uses AllyMD instead of
        /// AllyAD. The other steps, including the Spirit kill-count bonus, are the same.
        /// </summary>
        public static double GetMD(uint id, SkillStat totalSkillStat_ = null, SkillStat totalRelicStat_ = null)
        {
            md = 0;

            double value = 0;
            double v_Ratio = 0;
            SkillStat totalRelicSkillStat_sub = totalRelicStat_ == null ? DataCalculator.Common.GetTotalRelicSkillStat() : totalRelicStat_;
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;
            
            // Non-MD characters keep a zero base, so only soul-scaled equipment attack and the
            // Spirit bonus reach the result.
            if (data.attackType == EAttackType.MD)
            {
                if (MonoSingleton<BattleManager>.Instance.state == BattleState.BattleRaid || MonoSingleton<BattleManager>.Instance.state == BattleState.BattleForgottenDungeon)
                    value = (int)data.attack + (int)(data.attackRatio * ((int)info.soulLevelValue - 1));
                else
                    value = (int)data.attack + (int)(data.attackRatio * (level - 1)) + (int)(data.attackRatio * ((int)info.soulLevelValue - 1));
            }
            value += value * info.upgrade * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpValue")) / 100;

            #region Equipment
            EquipmentStat es = new EquipmentStat();
            es.Init(id);
            value += es.GetAttack() * (int)info.soulLevelValue;
            #endregion

            skillStat.Init(info.id);
            v_Ratio += skillStat.GetValue(ESkillTarget.Self, ESkillStat.Attack);

            // The mage job-skill level is read from the BattleManager. Its table value joins the
            // percentage only for MD characters with a level above 0.
            int jLvMage = MonoSingleton<BattleManager>.Instance.GetJobSkillLevel(EJob.Mage);
            if (data.attackType == EAttackType.MD && jLvMage >0)
            {
                JOB_SKILL_DATA jobSkillData =MonoSingleton<DataManager>.Instance.GetJobSkillData(EJob.Mage, jLvMage);
                v_Ratio += jobSkillData.value;
            }

            PLAY_MODE_SKILL_DATA playSkillData = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);
            if (playSkillData.type == ESkillStat.Attack)
                v_Ratio += playSkillData.value + playSkillData.ratio * (UserDataAccessor.currentUser.modeLevel - 1);

            double soulLevel = DataCalculator.Common.GetSoulLevel() * float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SoulP.Skill_ValueRatio"));
            v_Ratio += soulLevel;
            if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
            {
                SkillStat totalSkillStat = totalSkillStat_ == null ? DataCalculator.Common.GetTotalPassiveSkillStat() : totalSkillStat_;
                ESkillStat target = ESkillStat.Attack;
                switch (data.job)
                {
                    
                    case EJob.Tanker:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }
                if (data.attackType == EAttackType.MD)
                {
                    v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMD, ESkillStat.Attack);
                    v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMD, ESkillStat.Attack);
                }
                v_Ratio += totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Attack);
                v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.Squad, ESkillStat.Attack);
            }

            value += value * v_Ratio / 100;

            #region Skill Attack

            SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(info.activeSkill);

            if (skillData.skillID == (int)ESkillID.Spirit)
            {
                if (skillData.skillLevel == 1)
                    value += ((int)info.killCountValue * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpuitSkill1Value")));
                else if (skillData.skillLevel == 2)
                    value += ((int)info.killCountValue * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpuitSkill2Value")));
                else if (skillData.skillLevel == 3)
                    value += ((int)info.killCountValue * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SpuitSkill3Value")));
            }
            #endregion

            value = System.Math.Truncate(value);

            md = value;


            return md;
        }

        private static double ac = 0;

        /// <summary>
        /// Armour of one character. The table base grows with level and soul level, except that
        /// raids and forgotten dungeons drop the level term. Then come upgrade and soul-scaled
        /// equipment armour, followed by one percentage step and truncation.
        /// </summary>
        public static double GetAC(uint id, SkillStat totalSkillStat_=null, SkillStat totalRelicStat_ = null)
        {
            ac = 0;

            double value = 0;
            double v_Ratio = 0;
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            SkillStat totalRelicSkillStat_sub = totalRelicStat_ == null ? DataCalculator.Common.GetTotalRelicSkillStat() : totalRelicStat_; 
            int level = (int)info.levelValue;
            if (MonoSingleton<BattleManager>.Instance.state == BattleState.BattleRaid || MonoSingleton<BattleManager>.Instance.state == BattleState.BattleForgottenDungeon)
                value = (int)data.ac + (int)(data.acRatio * ((int)info.soulLevelValue - 1));
            else
                value = (int)data.ac + (int)(data.acRatio * (level - 1)) + (int)(data.acRatio * ((int)info.soulLevelValue - 1));
            value += value * info.upgrade * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpValue")) / 100;

            #region Equipment
            EquipmentStat es = new EquipmentStat();
            es.Init(id);
            value += es.GetAC() * (int)info.soulLevelValue;
            
            #endregion

            skillStat.Init(info.id);
            
            // When entered, the job's Ac and its Defence bonuses both count, from passive and
            // relic alike. The squad-wide Ac is taken from the passive total only.
            if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
            {
                SkillStat totalSkillStat = totalSkillStat_ == null ? DataCalculator.Common.GetTotalPassiveSkillStat() : totalSkillStat_;
                ESkillStat target = ESkillStat.Ac;
                switch (data.job)
                {
                    case EJob.Tanker:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }
                // A second pass over the same job switch adds the job's Defence bonus. GetMR adds
                // the same Defence bonus, so one Defence value raises both armour and magic
                // resist.
                target = ESkillStat.Defence;
                switch (data.job)
                {
                    case EJob.Tanker:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }

                v_Ratio += totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Ac);
            }

            // The self skill armour bonus is added whether or not the character is entered.
            v_Ratio += skillStat.GetValue(ESkillTarget.Self, ESkillStat.Ac);

            value += value * v_Ratio / 100;

            value = System.Math.Truncate(value);
            ac = value;
            return ac;
        }

        private static double mr = 0;

        /// <summary>
        /// Magic resist of one character, computed exactly like GetAC with Mr in place of Ac. It
        /// also adds the job Defence bonus, and squad-wide Mr comes only from the passive total.
        /// </summary>
        public static double GetMR(uint id, SkillStat totalSkillStat_ = null, SkillStat totalRelicStat_ = null)
        {
            mr = 0;

            double value = 0;
            double v_Ratio = 0;
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            SkillStat totalRelicSkillStat_sub = totalRelicStat_ == null ? DataCalculator.Common.GetTotalRelicSkillStat() : totalRelicStat_;
            int level = (int)info.levelValue;
            if (MonoSingleton<BattleManager>.Instance.state == BattleState.BattleRaid || MonoSingleton<BattleManager>.Instance.state == BattleState.BattleForgottenDungeon)
                value = (int)data.mr + (int)(data.mrRatio * ((int)info.soulLevelValue - 1));
            else
                value = (int)data.mr + (int)(data.mrRatio * (level - 1)) + (int)(data.mrRatio * ((int)info.soulLevelValue - 1));
            value += value * info.upgrade * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpValue")) / 100;

            #region Equipment
            EquipmentStat es = new EquipmentStat();
            es.Init(id);
            value += es.GetMR() * (int)info.soulLevelValue;

            #endregion

            skillStat.Init(info.id);
            
            if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
            {
                SkillStat totalSkillStat = totalSkillStat_ == null ? DataCalculator.Common.GetTotalPassiveSkillStat() : totalSkillStat_;
                ESkillStat target = ESkillStat.Mr;
                switch (data.job)
                {
                    case EJob.Tanker:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }
                target = ESkillStat.Defence;
                switch (data.job)
                {
                    case EJob.Tanker:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }

                v_Ratio += totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Mr);
            }
            v_Ratio += skillStat.GetValue(ESkillTarget.Self, ESkillStat.Mr);
            value += value * v_Ratio / 100;
            value = System.Math.Truncate(value);
            mr = value;
            return mr;
        }

        private static double tap = 0;

        /// <summary>
        /// Tap value of one character, from the table tap base grown by level and soul level, plus
        /// upgrade. Unlike the other stats, no equipment is added. The percentage step combines job
        /// and squad Tap bonuses from passive and relic, counted when entered, with the self skill
        /// Tap bonus, counted always.
        /// </summary>
        public static double GetTap(uint id, SkillStat totalSkillStat_ = null, SkillStat totalRelicStat_ = null)
        {
            tap = 0;

            double value = 0;
            double v_Ratio = 0;
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            SkillStat totalRelicSkillStat_sub = totalRelicStat_ == null ? DataCalculator.Common.GetTotalRelicSkillStat() : totalRelicStat_;
            int level = (int)info.levelValue;
            if (MonoSingleton<BattleManager>.Instance.state == BattleState.BattleRaid || MonoSingleton<BattleManager>.Instance.state == BattleState.BattleForgottenDungeon)
                value = (int)data.tap + (int)(data.tapRatio * ((int)info.soulLevelValue - 1));
            else
                value = (int)data.tap + (int)(data.tapRatio * (level - 1)) + (int)(data.tapRatio * ((int)info.soulLevelValue - 1));
            value += value * info.upgrade * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpValue")) / 100;

            if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
            {
                ESkillStat target = ESkillStat.Tap;
                SkillStat totalSkillStat = totalSkillStat_ == null ? DataCalculator.Common.GetTotalPassiveSkillStat() : totalSkillStat_;
                switch (data.job)
                {
                    
                    case EJob.Tanker:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyTanker, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyTanker, target);
                        break;
                    case EJob.Warrior:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyWarrior, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyWarrior, target);
                        break;
                    case EJob.Mage:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyMage, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyMage, target);
                        break;
                    case EJob.Ranger:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyRanger, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyRanger, target);
                        break;
                    case EJob.Priest:
                        v_Ratio += totalSkillStat.GetValue(ESkillTarget.AllyPriest, target);
                        v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.AllyPriest, target);
                        break;
                }

                v_Ratio += totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Tap);
                v_Ratio += totalRelicSkillStat_sub.GetValue(ESkillTarget.Squad, ESkillStat.Tap);
            }
            // Init comes after the entered block here. This is fine because the total builders use
            // Common.skillStat, not this one.
            skillStat.Init(info.id);

            v_Ratio += skillStat.GetValue(ESkillTarget.Self, ESkillStat.Tap);

            value += value * v_Ratio / 100;

            value = System.Math.Truncate(value);
            tap = value;
            return tap;
        }

        /// <summary>
        /// Returns the Defense of the character's equipment option total from
        /// GetTotalEquipmentOption. The level and table values looked up here aren't used in the
        /// result.
        /// </summary>
        public static int GetArmorAC(uint id)
        {
            EquipmentOption eo=GetTotalEquipmentOption(id);
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;
            return eo.GetDefense();
        }

        /// <summary>
        /// Damage from one hero hit. It starts from attack plus the skill's added attack plus
        /// weighted equipment attack. The fire, ice and thunder attack options then add percentages
        /// of that total. The enemy's armour is cut by the IgnoreDefense percentage and subtracted.
        /// Against a boss, the BossAttack option adds a further percentage.
        /// </summary>
        public static double GetDamage(BattleModelBase characterModel, BattleModelBase targetEnemyModel, double addedAttack)
        {
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterModel.ID);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;

            MONSTER_DATA moData = MonoSingleton<DataManager>.Instance.GetMonsterData(targetEnemyModel.DBNum);

            EquipmentOption option = GetTotalEquipmentOption(info.id);
            // Equipment attack is weighted by the EQAtkRatio config value, which is truncated to
            // an int first. A ratio of 1.9 therefore counts as 1.
            double v = GetAttack(info.id) + addedAttack + option.GetAttack() * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("EQAtkRatio"));
            // Each element bonus is a percentage of v before any element is added, so they don't
            // compound. With v = 1000 and fire 10 plus ice 5, v becomes 1150.
            double fireAttack = v * option.option[(int)EItemOptionType.FireAttack] / 100;
            double iceAttack = v * option.option[(int)EItemOptionType.IceAttack] / 100;
            double thunderAttack = v * option.option[(int)EItemOptionType.ThunderAttack] / 100;
            v = v + fireAttack + iceAttack + thunderAttack;
            // Armour reduction is a percentage. With enemy armour 200 and IgnoreDefense = 25, 150 is
            // subtracted.
            int defValue = (int)(DataCalculator.Enemy.GetAC(targetEnemyModel.DBNum) * (100 - option.option[(int)EItemOptionType.IgnoreDefense]) / 100f);
            // Nothing clamps this at zero, so armour larger than v gives a negative damage value.
            double attack = v - defValue;
            if (moData.type == EMonsterType.Boss)
                attack += (attack * option.option[(int)EItemOptionType.BossAttack] / 100);
            
            // A critical hit scales damage by criticalDamage plus IncreaseCriticalDamage, read as a
            // percentage. With 150 and 10, damage becomes 1.6 times larger.
            if (GetIsCritical(characterModel) == true)
            {
                return attack * (data.criticalDamage + option.option[(int)EItemOptionType.IncreaseCriticalDamage]) / 100;
            }
            else
            {
                return attack;
            }
        }

        /// <summary>
        /// Extra attack added to GetDamage for an active skill. Shield adds the character's armour,
        /// SpearBreak and Huha add a full second attack, and SwitchStance adds half. Dark and any
        /// other id return 0. Each case casts the target to EnemyModel, which throws
        /// InvalidCastException for any other model type.
        /// </summary>
        public static double GetSkillDamage(int skillDBNum, BattleModelBase model, BattleModelBase targetModel)
        {
            double value = 0;
            switch (skillDBNum)
            {
                case (int)ESkillID.Shield:
                    value = GetDamage(model, (EnemyModel)targetModel, GetAC(model.ID));
                    break;
                case (int)ESkillID.SpearBreak:
                    value = GetDamage(model, (EnemyModel)targetModel, GetAttack(model.ID));
                    break;
                case (int)ESkillID.SwitchStance:
                    // With an attack of 1000, GetDamage receives 500 as addedAttack on top of its
                    // own GetAttack call, so the base becomes 1500 plus weighted equipment attack.
                    value = GetDamage(model, (EnemyModel)targetModel, GetAttack(model.ID) / 2);
                    break;
                case (int)ESkillID.Huha:
                    value = GetDamage(model, (EnemyModel)targetModel, GetAttack(model.ID));
                    break;
                case (int)ESkillID.Dark:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Critical roll for a hero. The chance is the table critical plus the IncreaseCriticalRate
        /// equipment option, compared with a fresh roll from 0 to 99, so each call can give a
        /// different answer.
        /// </summary>
        public static bool GetIsCritical(BattleModelBase character)
        {
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(character.DBNum);
            EquipmentOption option = GetTotalEquipmentOption(character.ID);

            // The roll runs from 0 to 99. A chance of 25 succeeds on rolls 0 to 24, which is 25
            // percent. A chance of 0 or less never succeeds, and 100 or more always does.
            if (data.critical + option.option[(int)EItemOptionType.IncreaseCriticalRate] <= UnityEngine.Random.Range(0, 100))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The character's critical is the table value plus the self skill Critical bonus from
        /// Character.skillStat. The relic total built here plays no part in the result.
        /// </summary>
        public static int GetCritical(uint id)
        {
            int value = 0;

            skillStat.Init(id);
            

            

            SkillStat totalRelicSkillStat_sub = DataCalculator.Common.GetTotalRelicSkillStat();


            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;
            value = data.critical;
            value+= skillStat.GetValue(ESkillTarget.Self, ESkillStat.Critical);
            return value;
        }

        /// <summary>
        /// Returns the table critical damage unchanged. GetDamage reads it as a percentage
        /// multiplier.
        /// </summary>
        public static int GetCriticalDamage(uint id)
        {
            int value = 0;
            
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;
            value = data.criticalDamage;

            return value;
        }

        /// <summary>
        /// Returns a newly constructed EquipmentOption. The character lookups before it don't
        /// change the returned object.
        /// </summary>
        public static EquipmentOption GetTotalEquipmentOption(uint id)
        {
            EquipmentOption option = new EquipmentOption();
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            int level = (int)info.levelValue;
            
            return option;
        }

        /// <summary>
        /// Attack interval of one character. Percentage bonuses are summed from self skill, squad
        /// passive and relic, AllyAD or AllyMD relic, play mode and, when entered, job relic and
        /// active battle buffs. The sum is capped at 1000 and applied to the table attack speed.
        /// The reciprocal is returned, so more speed means a shorter interval.
        /// </summary>
        public static float GetAttackSpeed(uint id)
        {
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(id);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            skillStat.Init(info.id);

            SkillStat totalPassiveSkillStat_ = DataCalculator.Common.GetTotalPassiveSkillStat();
            SkillStat totalRelicSkillStat_ = DataCalculator.Common.GetTotalRelicSkillStat();
            int level = (int)info.levelValue;

            

            float value=0;
            // The self skill and squad-target values are added whether or not the character is
            // entered.
            value += skillStat.GetValue(ESkillTarget.Self, ESkillStat.Attack_Speed);
            value += totalPassiveSkillStat_.GetValue(ESkillTarget.Squad, ESkillStat.Attack_Speed);

            value += totalRelicSkillStat_.GetValue(ESkillTarget.Squad, ESkillStat.Attack_Speed);

            ESkillStat target = ESkillStat.Attack_Speed;
            if(data.attackType == EAttackType.AD)
                value += totalRelicSkillStat_.GetValue(ESkillTarget.AllyAD, ESkillStat.Attack_Speed);
            else
                value += totalRelicSkillStat_.GetValue(ESkillTarget.AllyMD, ESkillStat.Attack_Speed);

            // The play-mode skill counts only when its type is Attack_Speed, adding value plus
            // ratio for each mode level above 1.
            PLAY_MODE_SKILL_DATA playSkillData = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);
            if (playSkillData.type == ESkillStat.Attack_Speed)
                value += playSkillData.value + playSkillData.ratio * (UserDataAccessor.currentUser.modeLevel - 1);

            if (UserDataAccessor.currentUser.IsCharacterEnter(id))
            {
                if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
                {
                    switch (data.job)
                    {
                        case EJob.Tanker:
                            value += totalRelicSkillStat_.GetValue(ESkillTarget.AllyTanker, target);
                            break;
                        case EJob.Warrior:
                            value += totalRelicSkillStat_.GetValue(ESkillTarget.AllyWarrior, target);
                            break;
                        case EJob.Mage:
                            value += totalRelicSkillStat_.GetValue(ESkillTarget.AllyMage, target);
                            break;
                        case EJob.Ranger:
                            value += totalRelicSkillStat_.GetValue(ESkillTarget.AllyRanger, target);
                            break;
                        case EJob.Priest:
                            value += totalRelicSkillStat_.GetValue(ESkillTarget.AllyPriest, target);
                            break;
                    }
                }

                // Scans the BattleManager's active player buffs for Attack_Speed skills. Each
                // matching buff's value is added according to its target.
                for (int j=0;j< MonoSingleton<BattleManager>.Instance.playerData.buffList.Count;j++)
                {
                    SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(MonoSingleton<BattleManager>.Instance.playerData.buffList[j].skillDBnum);
                    if(skillData.skillStat== ESkillStat.Attack_Speed)
                    {

                        switch (skillData.target)
                        {
                            case ESkillTarget.Self:
                                // A Self buff speeds up only the character that cast it. A Squad
                                // buff counts for everyone, and job buffs count only for matching
                                // jobs.
                                if (MonoSingleton<BattleManager>.Instance.playerData.buffList[j].useCharacter == id)
                                {
                                    value += skillData.value;
                                }
                                break;
                            case ESkillTarget.Squad:
                                value += skillData.value;
                                break;
                            case ESkillTarget.AllyTanker:
                                if (data.job == EJob.Tanker)
                                    value += skillData.value;
                                break;
                            case ESkillTarget.AllyWarrior:
                                if (data.job == EJob.Warrior)
                                    value += skillData.value;
                                break;
                            case ESkillTarget.AllyMage:
                                if (data.job == EJob.Mage)
                                    value += skillData.value;
                                break;
                            case ESkillTarget.AllyRanger:
                                if (data.job == EJob.Ranger)
                                    value += skillData.value;
                                break;
                            case ESkillTarget.AllyPriest:
                                if (data.job == EJob.Priest)
                                    value += skillData.value;
                                break;
                            case ESkillTarget.AllyAD:
                                break;
                            case ESkillTarget.AllyMD:
                                break;
                            case ESkillTarget.EnemyAD:
                                break;
                            case ESkillTarget.EnemyMD:
                                break;
                            case ESkillTarget.None:
                                break;
                        }
                    }
                }
            }
             

            //최대치 제한
            if (value >= 1000)
                value = 1000;

            // Applies the percentage to the table attack speed and then inverts it. With
            // attackSpeed 1 and a bonus of 50, speed is 1.5, so 1/1.5 ≈ 0.667 is returned. The
            // 1000 cap keeps speed at most eleven times the table value.
            value = data.attackSpeed + data.attackSpeed * value / 100;
            value = 1f / value;
            
            return value;
        }
        #endregion
    }
    #endregion

    #region Enemy
    /// <summary>
    /// Monster stat lookups by monster dbNum, plus the monster-side hit and critical rolls.
    /// </summary>
    public class Enemy
    {
        /// <summary>
        /// Returns the monster table attack as a double with no modifiers.
        /// </summary>
        public static double GetAttack(int dbnum)
        {
            double value = 0;
            MONSTER_DATA data = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
            value = data.attack;
            return value;
        }

        /// <summary>
        /// Returns 0 for every dbnum.
        /// </summary>
        public static int GetAttackAccuracyWeight(int dbnum)
        {
            int value = 0;
            return value;
        }

        /// <summary>
        /// Returns the monster table armour. GetDamage takes it as the defence before
        /// IgnoreDefense.
        /// </summary>
        public static int GetAC(int dbnum)
        {
            int value = 0;
            MONSTER_DATA data = MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum);
            value = data.ac;
            return value;
        }

        /// <summary>
        /// Returns true for every model and target.
        /// </summary>
        public static bool GetHitSuccess(BattleModelBase model, CharacterModel target)
        {
            return true;
        }

        /// <summary>
        /// Rolls a monster critical. IncreaseCriticalResist, from the equipment of character id 1,
        /// lowers the chance point for point against a 0 to 99 roll.
        /// </summary>
        public static bool GetIsCritical(BattleModelBase monster)
        {
            MONSTER_DATA data = MonoSingleton<DataManager>.Instance.GetMonsterData(monster.DBNum);
            EquipmentOption option = DataCalculator.Character.GetTotalEquipmentOption(1);

            // With monster critical 30 and resist 10, rolls 0 to 19 succeed, which is 20 percent.
            // A resist at or above the monster's critical gives no criticals.
            if (data.critical - option.option[(int)EItemOptionType.IncreaseCriticalResist] <= UnityEngine.Random.Range(0, 100))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
    #endregion
    #region RaidArtamis
    /// <summary>
    /// Challenge counts per boss dbnum, built from the user's bifInfo.slaveFindList and a per-boss
    /// maximum read from config.
    /// </summary>
    public class BifAria
    {
        /// <summary>
        /// Available challenges are those found minus those cleared for the matching entry, floored
        /// at 0 and capped by GetRemainSlaveChallengeCount. For example, 5 found and 2 cleared give
        /// 3; with a max of 4 the remaining count is 2, so 2 is returned. No matching entry gives
        /// 0.
        /// </summary>
        public static int GetAvailableSlaveChallengeCount(int dbnum)
        {
            int value = 0;
            for(int i=0;i< UserDataAccessor.currentUser.bifInfo.slaveFindList.Count;i++)
            {
                // If several entries share the dbnum, the last match sets the value.
                if ((int)UserDataAccessor.currentUser.bifInfo.slaveFindList[i].dbnumValue == dbnum)
                {
                    value = (int)UserDataAccessor.currentUser.bifInfo.slaveFindList[i].slaveFindCountValue - (int)UserDataAccessor.currentUser.bifInfo.slaveFindList[i].slaveClearCountValue;
                }
            }

            if (value <= 0)
                value = 0;
            // GetRemainSlaveChallengeCount is called twice here, and each call walks the list and
            // parses config again.
            if (value >= GetRemainSlaveChallengeCount(dbnum))
                value = GetRemainSlaveChallengeCount(dbnum);
            return value;
        }

        /// <summary>
        /// Remaining challenges are the configured max minus the clears of the matching entry,
        /// floored at 0. With no matching entry the full max is returned.
        /// </summary>
        public static int GetRemainSlaveChallengeCount(int dbnum)
        {
            int value = GetMaxSlaveChallengeCount(dbnum);
            for (int i = 0; i < UserDataAccessor.currentUser.bifInfo.slaveFindList.Count; i++)
            {
                if ((int)UserDataAccessor.currentUser.bifInfo.slaveFindList[i].dbnumValue == dbnum)
                {
                    value = GetMaxSlaveChallengeCount(dbnum) - (int)UserDataAccessor.currentUser.bifInfo.slaveFindList[i].slaveClearCountValue;
                }
            }
            if (value <= 0)
                value = 0;
            return value;
        }

        /// <summary>
        /// Per-boss maximum read from the game-script entry named by the fixed prefix plus the boss
        /// table's num. The parsed float is truncated to int, and a non-numeric entry makes
        /// float.Parse throw.
        /// </summary>
        public static int GetMaxSlaveChallengeCount(int dbnum)
        {
            BIF_BOSS_DATA data= MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum);
            return (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Bif_Go_HarfBoss" + data.num));
        }
    }
    #endregion
}
