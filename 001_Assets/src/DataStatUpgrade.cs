/*
 * Holds one upgrade step's price and the per-stat effects for characters and rides, built from a
 * raw sheet row. Each effect pairs the applied values with the display values from the sheet's
 * Visual columns. Characters have three stats: balance uses one value, while boost and special use
 * two. Rides have three stats, acceleration, speed and strength, and each uses one value.
 * GetStatEffect picks the effect by owner kind and stat number.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataStatUpgrade {
    [Serializable]
    public class StatEffect {
        /// <summary>
        /// The descriptive values hold the sheet's Visual columns, and value1 and value2 hold the
        /// values used as the stat's effect.
        /// </summary>
        public float descriptiveValue1;
        public ObscuredFloat value1;
        public float descriptiveValue2;
        public ObscuredFloat value2;
        public bool isAdVideo;
        
        public StatEffect() { }

        /// <summary>
        /// The parameter order is applied value, then display value, for each pair. This differs
        /// from the field order above.
        /// </summary>
        public StatEffect(float val1, float desc1, float val2, float desc2, bool isAdVideo) {
            value1 = val1;
            descriptiveValue1 = desc1;
            value2 = val2;
            descriptiveValue2 = desc2;
            this.isAdVideo = isAdVideo;
        }
    }

    public ObscuredInt upgradeStep;
    public ObscuredInt diamondCost;
    public ObscuredInt goldCost;

    public StatEffect ch_statEffect_1;
    public StatEffect ch_statEffect_2;
    public StatEffect ch_statEffect_3;
    public StatEffect ri_statEffect_1;
    public StatEffect ri_statEffect_2;
    public StatEffect ri_statEffect_3;
    
    public DataStatUpgrade(RawDataSheet.RawDataStatUpgrade data) {
        upgradeStep = data.upgradeStep;
        diamondCost = data.diamondCost;
        goldCost = data.goldCost;

        // Balance has no second value, so the second pair is zero.
        ch_statEffect_1 = new StatEffect(data.balance1, data.balance1Visual, 0f, 0f, data.balanceIsAdvideo);
        ch_statEffect_2 = new StatEffect(data.boost1, data.boost1Visual, data.boost2, data.boost2Visual, data.boostIsAdvideo);
        ch_statEffect_3 = new StatEffect(data.special1, data.special1Visual, data.special2, data.special2Visual, data.specialIsAdvideo);
        
        // All three ride effects use only the first pair, with the second set to zero.
        ri_statEffect_1 = new StatEffect(data.acceleration1, data.acceleration1Visual, 0f, 0f, data.accelerationIsAdvideo);
        ri_statEffect_2 = new StatEffect(data.speed1, data.speed1Visual, 0f, 0f, data.speedIsAdvideo);
        ri_statEffect_3 = new StatEffect(data.strength1, data.strength1Visual, 0f, 0f, data.strengthIsAdvideo);
    }
	
	/// <summary>
	/// Stat numbers 1 to 3 are accepted, and any other number returns null. For example, (false, 2)
	/// returns the ride speed effect.
	/// </summary>
	public StatEffect GetStatEffect(bool isCharacter, int statNumber) {
        if (isCharacter) {
            if (statNumber == 1) {
                return ch_statEffect_1;
            } else if (statNumber == 2) {
                return ch_statEffect_2;
            } else if (statNumber == 3) {
                return ch_statEffect_3;
            }
        } else {
            if (statNumber == 1) {
                return ri_statEffect_1;
            } else if (statNumber == 2) {
                return ri_statEffect_2;
            } else if (statNumber == 3) {
                return ri_statEffect_3;
            }
        }
		return null;
	}
}
