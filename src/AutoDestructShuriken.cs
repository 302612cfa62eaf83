/*
 * Every half second after enabling, checks whether the particle system and its children still hold
 * live particles, and destroys the GameObject once none remain unless OnlyDeactivate is set.
 */
using UnityEngine;
using System.Collections;
[RequireComponent(typeof(ParticleSystem))]
public class AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive ()
	{
		// With no particle system there is nothing to wait for, so the object is destroyed at
		// once.
		if( !particleSystem )
		{
			Destroy( gameObject );
			yield break;
		}
		
		bool isDestroyed = false;
		while(true) {
			yield return new WaitForSeconds( 0.5f );
			if(!particleSystem.IsAlive(true))
			{
				if( OnlyDeactivate )
					{
					}
				else
					Destroy(gameObject);
				
				isDestroyed = true;
				break;
			}
		}
		
		if(!isDestroyed && !OnlyDeactivate)
			Destroy (gameObject);
	}
}
