/*
 * Login bonus state: lap and day counters, today's rewards, achievement progress.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LoginBonusModel : BaseModel<LoginBonusModel>
{

    public int lap;
    public int day;
    public List<LoginBonusRewardModel> currentLoginBonus;
    public AchievementModel achievement;
}

/// <summary>
/// Each reward entry gives a type string, count, id and name.
/// </summary>
[Serializable]
public class LoginBonusRewardModel
{

    public string type;
    public int count;
    public int id;
    public string name;
}
