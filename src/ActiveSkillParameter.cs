/*
 * Holds a skill's serialized code and three type selectors, and turns each selector into a new
 * instance of a prefab loaded from Resources. Each enum's integer value indexes its matching path
 * array, so the enum order and the array order must stay aligned.
 */
using UnityEngine;

public class ActiveSkillParameter : ScriptableObject
{
  [SerializeField]
  private string m_Code;

  public string Code
  {
    set { m_Code = value; }
    get { return m_Code; }
  }

  public string Name { get; set; }

  public string Description { get; set; }

  /// <summary>
  /// Cast to int and used as an index into PRAFAB_PATH by GetPrefab; a value outside 0 to 3 throws
  /// IndexOutOfRangeException.
  /// </summary>
  public PREFAB_TYPE PrefabType;
  public INDICATOR_TYPE IndicatorType;
  public SHOT_TYPE ShotType;

  public enum PREFAB_TYPE
  {
    NORMAL,
    RECOVER,
    POISON,
    BLUST,
  }

  public enum INDICATOR_TYPE
  {
    NORMAL,
    RECOVER,
    POISON,
    BLUST,
  }

  public enum SHOT_TYPE
  {
    NORMAL,
    RECOVER,
    POISON,
    BLUST,
  }

  private readonly string[] PRAFAB_PATH = new string[]
  {
    "Prefabs/Battle/Skill/Slingshot/Normal",
    "Prefabs/Battle/Skill/Slingshot/Recover",
    "Prefabs/Battle/Skill/Slingshot/Poison",
    "Prefabs/Battle/Skill/Slingshot/Blust",
  };

  public GameObject GetPrefab()
  {
    // Every call loads and instantiates a new copy, so the caller owns the returned object and
    // must destroy it.
    return Instantiate(Resources.Load(PRAFAB_PATH[(int)PrefabType])) as GameObject;
  }

  private readonly string[] INDICATOR_PREFAB_PATH = new string[]
  {
    "Prefabs/Battle/Skill/Indicator/Normal",
    "Prefabs/Battle/Skill/Indicator/Recover",
    "Prefabs/Battle/Skill/Indicator/Poison",
    "Prefabs/Battle/Skill/Indicator/Blust",
  };

  public GameObject GetIndicatorPrefab()
  {
    return Instantiate(Resources.Load(INDICATOR_PREFAB_PATH[(int)IndicatorType])) as GameObject;
  }

  private readonly string[] SHOT_PREFAB_PATH = new string[]
  {
    "Prefabs/Battle/Skill/Shot/Normal",
    "Prefabs/Battle/Skill/Shot/Recover",
    "Prefabs/Battle/Skill/Shot/Poison",
    "Prefabs/Battle/Skill/Shot/Blust",
  };

  public GameObject GetShotPrefab()
  {
    return Instantiate(Resources.Load(SHOT_PREFAB_PATH[(int)ShotType])) as GameObject;
  }
}
