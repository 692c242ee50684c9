/*
 * Stores the XP needed to clear each power level, in rows named by level number, and converts
 * between a level and a running XP total.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerLevelExperienceModel : BaseModel<PowerLevelExperienceModel>
{
    public string Name;    
    public int MaxExp;
    public int AttackItemCapacity;
    public int DefenseItemCapacity;
    public int BuffItemCapacity;

    public PowerLevelExperienceModel() {}

    /// <summary>
    /// Sums MaxExp of the rows "1" through level, so a level of 0 or less gives 0.
    /// </summary>
    public static int getAcumXP(int level) 
    {
        int totalXP = 0;

        for(int i = 1; i <= level; i++) {
            totalXP += PowerLevelExperienceModel.findByProperty("Name", i.ToString()).MaxExp;
        }

        return totalXP;
    }

    public static int getMaxXP(int level) {
        PowerLevelExperienceModel model = PowerLevelExperienceModel.findByProperty("Name", level.ToString());
        return model.MaxExp;
    }

    /// <summary>
    /// Relies on getAllExcelRows returning levels in ascending order. With MaxExp 100 then 200 and
    /// totalXP 250, it subtracts 100 to reach level 2 with 150 left, then stops because 200 exceeds
    /// 150.
    /// </summary>
    public static void getLevelAndRemainingXP(int totalXP, out int level, out int xp)
    {
        // subtract max xp at each level until you only have the remaining xp left
        level = 1;
        xp = totalXP;

        List<PowerLevelExperienceModel> models = PowerLevelExperienceModel.getAllExcelRows();
        bool stop = false;

        for(int i = 0; i < models.Count && !stop; i++) {

            if(models[i].MaxExp <= xp) {
                xp -= models[i].MaxExp;
                level++;

            } else {
                stop = true;
            }
        }
    }
}
