/*
 * On each left-button press, raycasts from the GUI camera through the cursor against only the GUI
 * layer. It sends OnGUIClick to the first object hit, which need not handle it.
 */
using UnityEngine;

public class GUIClicker : MonoBehaviour
{
  private Camera _guiCamera;

  void Awake()
  {
    _guiCamera = GameObject.Find("GUI").camera;
  }

	void Update()
  {
    if (Input.GetMouseButtonDown(0))
    {
      Vector3 mousePos = Input.mousePosition;
      Ray ray = _guiCamera.ScreenPointToRay(mousePos);
      RaycastHit hit = new RaycastHit();
      if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << Layers.GetLayer("GUI")))
      {
        hit.collider.gameObject.SendMessage("OnGUIClick", SendMessageOptions.DontRequireReceiver);
      }
    }
  }
}
