using UnityEngine;
using Xunit;

public class TouchTests
{
	const int GUILayer = 9;	// LayerMaskDef.GUI

	// The UIScene's GUI camera (orthographic, 500 in front of the panels) and background manager, and an open
	// Menu_Libra in the GUI layer whose Close_Button (140 x 60) sits at the centre of the 640 x 1136 screen.
	static Menu_Libra Scene()
	{
		UnityHost.Reset();
		UnityHost.SetScreenSize(640, 1136);
		Menu_Libra libra = null;
		UnityHost.RegisterScene("UIScene", () => {
			var gui = Scenes.Obj("GUI");
			var camera = gui.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = OrientationManager.PORTRAITCAMERASIZE;
			gui.transform.position = new Vector3(0f, 0f, -500f);
			Scenes.Add<SceneManager>(Scenes.Obj("SceneManager"));
			Scenes.Add<GUIBgManager>(Scenes.Obj("GUIBGManager", gui));
			var panel = Scenes.Obj("Menu_Libra");
			panel.layer = GUILayer;
			libra = Scenes.Add<Menu_Libra>(panel, "GUICamera", camera, "GUILayerMask", (LayerMask)(1 << GUILayer));
			var button = Scenes.Obj("Close_Button", panel);
			Scenes.Add<BoxCollider>(button, "size", new Vector3(140f, 60f, 10f));
			// No Sounds in this scene: the button plays none.
			Scenes.Add<EX2D_Button>(button, "EnableSound", false);
		});
		UnityHost.LoadFirstScene("UIScene");
		libra.Open();
		// Taps closer than 0.2 s to the last one are dropped.
		UnityHost.RunFor(0.3f);
		return libra;
	}

	[Fact]
	public void ATapOnTheCloseButtonClosesThePanelAndATapBesideItDoesNothing()
	{
		var libra = Scene();

		UnityHost.Tap(new Vector2(320f, 568f + 60f));
		UnityHost.RunFor(0.3f);

		Assert.Equal(EX2D_GUIController.State.Opened, libra.CurrentState);

		UnityHost.Tap(new Vector2(320f, 568f));
		UnityHost.RunFrames(3);

		Assert.Equal(EX2D_GUIController.State.Closed, libra.CurrentState);
		Assert.False(libra.gameObject.activeSelf);
	}
}
