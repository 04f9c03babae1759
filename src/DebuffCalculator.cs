/*
 * Shrinks a debuff amount by how the target's debuff resistance compares with the caster's debuff
 * power, rounding the result to a whole number.
 */
using UnityEngine;

public class DebuffCalculator
{
    public static int processDebuffPercent(ModelEntity debuffer, ModelEntity debuffed, int debuffQuantity)
    {
        int debuffAfterResistance = debuffQuantity;

        float pourcentage_résultat = (debuffed.getSpellLauncherCharacteristics().getCurrentDebuffResistance() + 2f) / (2f * (debuffer.getSpellLauncherCharacteristics().getCurrentDebuffPower() + 2f));

        if (pourcentage_résultat < 1f)
        {
            // With resistance 0 and power 2, the ratio is 0.25, so an amount of 20 becomes 15.
            debuffAfterResistance = (int)Mathf.Round((1f - pourcentage_résultat) * debuffAfterResistance);
        }

        return debuffAfterResistance;
    }
}
