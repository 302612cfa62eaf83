/*
 * Caches a box collider at Start and reports whether a world point lies inside its axis-aligned
 * bounds.
 */
using UnityEngine;

public class CameraArea : Singleton<CameraArea>
{
    public Collider CacheCollider;

    private void Start()
    {
        CacheCollider = GetComponent<BoxCollider>();
    }

	protected override void Initialize() {
	}

    public bool IsContain(Vector3 pos)
    {
        return CacheCollider.bounds.Contains(pos);
    }

}
