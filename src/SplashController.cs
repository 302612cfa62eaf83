/*
 * Shows a splash screen, counts down wait_sec, then loads "UIScene" in the background and fades a
 * white mask in before letting that scene activate. Every frame it chooses between a portrait and
 * a landscape camera from Screen.orientation and resizes the landscape camera to the screen's
 * shape.
 */
using UnityEngine;
using System.Collections;

public class SplashController : MonoBehaviour
{
	[SerializeField] exSprite white_mask;
	[SerializeField] exSprite bg;
	[SerializeField] Camera portrait_camera;
	[SerializeField] Camera landscape_camera;
	[SerializeField] float wait_sec;

	void Start()
	{
		OnRotationChange();
		Screen.orientation = ScreenOrientation.AutoRotation;
		StartCoroutine(BackGroundLoad());
	}

	IEnumerator BackGroundLoad()
	{
		Screen.orientation = ScreenOrientation.AutoRotation;
		while(wait_sec>0)
		{
			wait_sec-=Time.deltaTime;
			yield return null;
		}
		AsyncOperation async = Application.LoadLevelAsync("UIScene");
		async.allowSceneActivation=false;
		// With activation held back, Unity stops load progress at 0.9, so this 0.8 threshold is
		// reached while the scene waits; activation is released only by the fade's oncomplete.
		while(async.progress<0.8f)
			yield return null;

		iTween.ValueTo(white_mask.gameObject,iTween.Hash(
			"from",new Color(1,1,1,0),
			"to",Color.white,
			"onupdate",(System.Action<Color>)((c)=>white_mask.color=c),
			"oncomplete",(System.Action)(()=>((AsyncOperation)async).allowSceneActivation=true)
		) );


	}
	
	void Update()
	{
		OnRotationChange();
	}
	void OnRotationChange()
	{
		switch(Screen.orientation)
		{
			case ScreenOrientation.Portrait :
			case ScreenOrientation.PortraitUpsideDown : 	portrait_camera.gameObject.SetActive(true);
															landscape_camera.gameObject.SetActive(false);
															break;
			default :										portrait_camera.gameObject.SetActive(false);
															landscape_camera.gameObject.SetActive(true);

															float screen_rate = (float)Screen.height/Screen.width;
															// Scales 288 by how far the screen is from 16:9;
															// height/width 0.5625 gives 288, while 0.75 (4:3)
															// gives 288*0.75/0.5625 = 384.
															landscape_camera.orthographicSize=288f*screen_rate/((float)9/16);
															break;
		}
	}
}
