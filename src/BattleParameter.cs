/*
 * Unity asset pairing one stage setting with a list of phase settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleParameter : ScriptableObject
{
    public StageParameter Stage;
    public List<PhaseParameter> PhaseParamarer;
}
