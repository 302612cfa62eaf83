/*
 * Singleton whose initialization, Start and Update are all empty; it holds no state.
 */
using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{

	protected override void Initialize() {
	}

    private void Start()
    {
    }

    private void Update()
    {
    }
}
