/*
 * Creates a rod from a prefab at a position. Any Damage call destroys its game object and reports
 * 0 damage. Create neither calls Init nor registers the rod with the stage object manager, and
 * Awake stores the sibling Throwable.
 */
using UnityEngine;

public class LightningRod : StageGimmickBase
{
    private const string PREFAB_PATH = "Prefabs/Battle/Monster/DarkLightDemon/LightningRod";

    public Throwable Throwable { get; private set; }

    private CharacterBase m_Attacker;

    public static LightningRod Create(Vector3 position)
    {
        GameObject prefab = (GameObject)Resources.Load(PREFAB_PATH);
        GameObject go     = (GameObject)GameObject.Instantiate(prefab);

        LightningRod rod = go.GetComponent<LightningRod>();
        rod.transform.position = position;

        return rod;
    }
    private void OnDestroy()
    {
    }
    
	/// <summary>
	/// The attacker and attack number are ignored, and a single hit of any strength removes the
	/// rod.
	/// </summary>
	public override int Damage( CharacterBase attacker, int attackNumber)
    {
        GameObject.Destroy(gameObject);
	    return 0;
	}

    private void Awake() {
        Throwable = GetComponent<Throwable>();
    }
}
