/*
 * Holds a combatant's identity and job fields, plus running estimates of its base damage and heal
 * potency, critical rate and direct-hit rate built from values passed in per event.
 * UpdateBasePotency fills a ring buffer of damage samples that GetBasePotency reads as a median,
 * and it also reads that median back to decide which samples to accept. Heal potency, critical and
 * direct-hit rates are incremental means kept with sample counts. The getters fall back to
 * level-based or fixed defaults until enough samples exist. ResetPotency clears every estimate but
 * leaves the identity fields alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using FFXIV_ACT_Plugin.Common;

namespace FFXIV_ACT_Plugin.Parse
{
    public class Combatant
    {

        public string name;
        public string nameabbrev1;
        public string nameabbrev2;
        public uint id;
        public uint owner_id;
        public byte jobid;
        public byte level;

        public uint max_hp;
        public uint max_mp;

        public string worldname = "";

        #region Critical

        /// <summary>
        /// Each percent or multiplier is a running mean paired with its sample count, updated as
        /// (mean * count + x) / (count + 1), so no sample list is stored for these.
        /// </summary>
        decimal outDamageCritPercent = 0;
        int outDamageCritHistoryCount = 0;
        decimal outHealPotencyMultiplier = 0;
        int outHealPotencyHistoryCount = 0;
        decimal outHealCritPercent = 0;
        int outHealCritHistoryCount = 0;

        /// <summary>
        /// After this call the getters return their level-based or fixed defaults until new samples
        /// arrive.
        /// </summary>
        public void ResetPotency()
        {
            this.outHealPotencyHistoryCount = 0;
            this.outHealPotencyMultiplier = 0;

            this.outPotencyHistoryIndex = 0;
            for (int i = 0; i < this.outPotencyHistory.Length; i++)
                this.outPotencyHistory[i] = null;

            this.outDoTPotencyHistoryIndex = 0;
            for (int i = 0; i < this.outDoTHistory.Length; i++)
                this.outDoTHistory[i] = null;

            this.outDamageCritHistoryCount = 0;
            this.outDamageCritPercent = 0;
            this.outHealCritHistoryCount = 0;
            this.outHealCritPercent = 0;
            this.outDamageDHPercent = 0;
            this.outDamageDHHistoryCount = 0;
        }

        /// <summary>
        /// The damage ring buffer holds up to 1000 samples, and drift is checked over blocks of 15
        /// of them.
        /// </summary>
        const int potencyHistoryMax = 1000;
        const int potencyWindow = 15;
        decimal?[] outPotencyHistory = new decimal?[potencyHistoryMax];
        int outPotencyHistoryIndex = 0;

        /// <summary>
        /// For heals, once more than 10 heal samples exist, critical heals are dropped so they do
        /// not inflate the mean. A damage sample is stored while fewer than 50 values are held, or
        /// when it lies strictly between 0.5 and 2 times the current median. For example, with a
        /// median of 100, a value of 180 is kept and 250 is dropped.
        /// </summary>
        public void UpdateBasePotency(bool bHeal, bool bCritical, decimal potency, DateTime timeStamp)
        {
            if (bHeal)
            {
                if (bCritical && this.outHealPotencyHistoryCount > 10)
                    return;

                this.outHealPotencyMultiplier = (this.outHealPotencyMultiplier * this.outHealPotencyHistoryCount + potency) / (this.outHealPotencyHistoryCount + 1);
                this.outHealPotencyHistoryCount++;
            }
            else
            {
                decimal currentPotency = GetBasePotency(false);

                decimal divCurrentPotency = potency / (currentPotency == 0 ? 1 : currentPotency);
                if (this.outPotencyHistory.Count(x => x.HasValue) < 50 || (divCurrentPotency > 0.5M && divCurrentPotency < 2))
                {
                    this.outPotencyHistory[this.outPotencyHistoryIndex] = potency;
                    this.outPotencyHistoryIndex++;
                    if (this.outPotencyHistoryIndex >= potencyHistoryMax)
                        this.outPotencyHistoryIndex = 0;
                }
                // This runs each time the write index reaches a multiple of 15. It does not run
                // when the index has just wrapped to 0.
                if (this.outPotencyHistoryIndex % potencyWindow == 0 && this.outPotencyHistoryIndex > 0)
                {
                    // Takes the 15 values written just before the index and averages them,
                    // counting null as 0.
                    decimal median = this.outPotencyHistory.Take(this.outPotencyHistoryIndex).Reverse().Take(potencyWindow).Average(x => x.GetValueOrDefault());
                    // If that average is more than 6% away from the current median, for example
                    // 107 against 100, the history is cut to just those 15 values. The median then
                    // follows the new level instead of being held back by older samples.
                    if (Math.Abs(currentPotency - median) / currentPotency > 0.06M)
                    {
                        decimal?[] newPotencyHistory = new decimal?[potencyHistoryMax];
                        for (int i = 0; i < potencyWindow; i++)
                            newPotencyHistory[i] = this.outPotencyHistory[this.outPotencyHistoryIndex - potencyWindow + i];
                        this.outPotencyHistory = newPotencyHistory;
                        this.outPotencyHistoryIndex = potencyWindow;
                    }
                }
            }
        }

        int outDoTPotencyHistoryIndex = 0;

        /// <summary>
        /// Rebuilds a full value from its low byte, amount. The high part comes from the expected
        /// base potency times potencyBuffs, rounded up to the next multiple of 256 when the
        /// fraction is above 0.2. Example with base 100, buffs 1 and amount 44: (100 - 44) / 256 =
        /// 0.21875, which floors to 0 but rounds up to 256, giving (44 + 256) / 1 = 300. This
        /// method does not write any history.
        /// </summary>
        public decimal UpdateDoTPotency(byte amount, decimal potencyBuffs)
        {
            decimal calcNextPotency = (GetBasePotency(false) * potencyBuffs - amount) / 256;
            if (calcNextPotency < 0)
                calcNextPotency = 0;
            ushort nextPotency = (ushort)(Math.Floor(calcNextPotency) * (ushort)256);
            if (calcNextPotency % 1 > 0.2M)
                nextPotency += 256;
            return ((decimal)amount + nextPotency) / potencyBuffs;
        }

        /// <summary>
        /// Averages the fourth tuple component over the stored DoT entries, or returns 0 if there
        /// are none.
        /// </summary>
        public decimal GetBaseDoTPotency()
        {
            decimal result = 0;
            if (this.outDoTHistory.Any(x => x != null))
                result = this.outDoTHistory.Where(x => x != null).Average(x => x.Item4);
            return result;
        }

        /// <summary>
        /// For damage, this is the upper median of the stored samples, at sorted index Length / 2.
        /// With 4 values it is the third smallest. The fallbacks scale with level, so at level 70
        /// heal gives 5 and damage gives 4.
        /// </summary>
        public decimal GetBasePotency(bool bHeal)
        {
            if (bHeal)
            {
                if (this.outHealPotencyMultiplier > 0)
                    return this.outHealPotencyMultiplier;
                return 5M * this.level / 70;
            }
            else
            {
                decimal potency = 0;
                if (this.outPotencyHistory.Any(x => x != null))
                {
                    decimal?[] potencyArray = this.outPotencyHistory.Where(x => x != null).OrderBy(x => x.GetValueOrDefault()).ToArray();
                    potency = potencyArray[potencyArray.Length / 2].GetValueOrDefault();
                }
                if (potency > 0)
                    return potency;
                return 4M * this.level / 70;
            }
        }

        /// <summary>
        /// The damage and heal sample counts are added together, and the total must be strictly
        /// greater than Threshold.
        /// </summary>
        public bool HasEnoughCritData(int Threshold)
        {
            if ((this.outDamageCritHistoryCount + this.outHealCritHistoryCount) > Threshold)
                return true;
            else return false;
        }

        /// <summary>
        /// With more than 10 samples, the two rates are combined weighted by their counts. For
        /// example, 0.2 over 20 damage samples and 0.1 over 10 heal samples gives (4 + 1) / 30 ≈
        /// 0.167. Otherwise the rate is 10% for levels 1 to 69, and 15% for any other level,
        /// including 0.
        /// </summary>
        public decimal GetCriticalRate()
        {
            if ((this.outDamageCritHistoryCount + this.outHealCritHistoryCount) > 10)
                return (this.outDamageCritPercent * this.outDamageCritHistoryCount + this.outHealCritPercent * this.outHealCritHistoryCount) / (this.outDamageCritHistoryCount + this.outHealCritHistoryCount);
            else if (this.level > 0 && this.level < 70)
                return 0.10M;
            else return 0.15M;
        }

        /// <summary>
        /// Subtracting the buff share makes the mean track the unbuffed rate. Under a 10% buff, a
        /// crit adds 0.9 and a non-crit adds -0.1.
        /// </summary>
        public void UpdateCriticalRate(bool IsCritical, bool bHeal, decimal playerCritBuffPercent)
        {
            decimal rate = (IsCritical ? 1M : 0M) - playerCritBuffPercent;
            if (bHeal)
            {
                this.outHealCritPercent = (this.outHealCritPercent * this.outHealCritHistoryCount + rate) / (this.outHealCritHistoryCount + 1);
                this.outHealCritHistoryCount++;
            }
            else
            {
                this.outDamageCritPercent = (this.outDamageCritPercent * this.outDamageCritHistoryCount + rate) / (this.outDamageCritHistoryCount + 1);
                this.outDamageCritHistoryCount++;
            }
        }
        #endregion
        #region Direct Hit
        decimal outDamageDHPercent = 0;
        int outDamageDHHistoryCount = 0;

        public bool HasEnoughDHData(int Threshold)
        {
            if (this.outDamageDHHistoryCount > Threshold)
                return true;
            else return false;
        }

        /// <summary>
        /// Unlike the critical rate, there is no level default here, so this returns 0 until more
        /// than 10 samples exist.
        /// </summary>
        public decimal GetDirectHitRate()
        {
            if (this.outDamageDHHistoryCount > 10)
                return this.outDamageDHPercent;
            else return 0M;
        }

        /// <summary>
        /// Heal events are ignored, so only damage feeds the direct-hit mean.
        /// </summary>
        public void UpdateDirectHitRate(bool IsDH, bool bHeal, decimal playerDHBuffPercent)
        {
            decimal rate = (IsDH ? 1M : 0M) - playerDHBuffPercent;
            if (!bHeal)
            {
                this.outDamageDHPercent = (this.outDamageDHPercent * this.outDamageDHHistoryCount + rate) / (this.outDamageDHHistoryCount + 1);
                this.outDamageDHHistoryCount++;
            }
        }
        #endregion

        #region Tuple<fieldIndex, timestamp, potency, result>
        Tuple<byte, ushort, decimal, decimal>[] outDoTHistory = new Tuple<byte, ushort, decimal, decimal>[potencyHistoryMax];
        #endregion

        /// <summary>
        /// The values are byte job ids compared against jobid. Chocobo sits apart at 250.
        /// </summary>
        public enum JobEnum : byte
        {
            Adv = 0,
            Gla = 1, // Gladiator
            Pgl = 2, // Pugilist
            Mrd = 3, // Marauder
            Lnc = 4, // Lancer
            Arc = 5, // Archer
            Cnj = 6, // Conjurer
            Thm = 7, // Thaumaturge
            Crp = 8,
            Bsm = 9,
            Arm = 10,
            Gsm = 11,
            Ltw = 12,
            Wvr = 13,
            Alc = 14,
            Cul = 15, // Culinarian
            Min = 16, // Miner
            Btn = 17, // Botanist
            Fsh = 18, // Fisher
            Pld = 19, // Paladin
            Mnk = 20, // Monk
            War = 21, // Warrior
            Drg = 22, // Dragoon
            Brd = 23, // Bard
            Whm = 24, // WhiteMage
            Blm = 25, // BlackMage
            Acn = 26, // Arcanist
            Smn = 27, // Summoner
            Sch = 28, // Scholar
            Rog = 29, // Rogue
            Nin = 30, // Ninja
            Mch = 31, // Machinist
            Drk = 32, // DarkKnight
            Ast = 33, // Astrologian
            Sam = 34, // Samurai
            Rdm = 35, // Red Mage
            Blu = 36, // Blue Mage
            Gnb = 37, // Gunbreaker
            Dnc = 38,

            Chocobo = 250,
        }

        /// <summary>
        /// An id of 0 yields an empty string rather than "Adv", and so does any id not defined in
        /// JobEnum.
        /// </summary>
        public string Job { get { return this.jobid > 0 ? (Enum.IsDefined(typeof(JobEnum), this.jobid) ? Enum.GetName(typeof(JobEnum), this.jobid) : "") : ""; } }
    }
}
