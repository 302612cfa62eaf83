/*
 * Builds a bare UI scene in code and checks how GUIManager loads menus and passes input between
 * open panels. UIScene registers each menu type as a prefab asset. It then registers a scene with
 * a GUI camera, a Menu group listing the prefab names, a GUIManager and a SceneManager, and runs
 * one frame so their start-up code has run. The tests open and close panels and run a frame after
 * each step before checking, so changes to input and panel state have taken effect.
 */
using System;
using UnityEngine;
using Xunit;

public class GUIManagerTests
{
	// The UIScene's "GUI" camera with its GUIManager, whose "Menu" group names the given menus, each a prefab in
	// Resources at Prefabs/UI/Menu/<type>; the first frame has run.
	static void UIScene(params Type[] menus)
	{
		UnityHost.Reset();
		// The group finds menus by type name, so each name must match the last part of the asset
		// path registered below.
		var names = Array.ConvertAll(menus, t => t.Name);
		foreach (var t in menus)
			Scenes.Asset("Prefabs/UI/Menu/" + t.Name, () => Scenes.Add(Scenes.Obj(t.Name), t).gameObject);
		UnityHost.RegisterScene("UIScene", () => {
			var gui = Scenes.Obj("GUI");
			gui.AddComponent<Camera>();
			Scenes.Obj("Menu", gui);
			var group = new GUIManager.MenuGroup();
			// m_Prefabs gets one null slot per name, so its length matches m_PrefabNames.
			Scenes.Set(group, "m_Name", "Menu", "m_Prefabs", new GameObject[menus.Length], "m_PrefabNames", names);
			Scenes.Add<GUIManager>(gui, "m_MenuPrefabs", new[] { group });
			Scenes.Add<SceneManager>(Scenes.Obj("SceneManager"));
		});
		UnityHost.LoadFirstScene("UIScene");
		UnityHost.RunFrame();
	}

	[Fact]
	public void GetMenuLoadsAMenuOnceHiddenUnderItsGroupAndLookingThroughTheGUICamera()
	{
		UIScene(typeof(Menu_Template), typeof(Menu_Debug));

		var menu = GUIManager.GetMenu<Menu_Debug>();

		// A second lookup, by type or by name, must return the same instance rather than load
		// another.
		Assert.Same(menu, GUIManager.GetMenu<Menu_Debug>());
		Assert.Same(menu, GUIManager.GetMenu("Menu_Debug"));
		// A loaded menu starts inactive and takes no input until it is opened.
		Assert.False(menu.gameObject.activeSelf);
		Assert.False(menu.ControllerEnabled);
		Assert.Equal("Menu", menu.transform.parent.name);
		Assert.Same(GUIManager.I.transform, menu.transform.parent.parent);
		Assert.Same(GameObject.Find("GUI").camera, menu.GUICamera);
	}

	[Fact]
	public void OnlyTheTopPanelTakesInputAndClosingItHandsInputBackToTheOneBelow()
	{
		UIScene(typeof(Menu_Template), typeof(Menu_Debug), typeof(Menu_Libra));
		EX2D_GUIController home = GUIManager.GetMenu<Menu_Template>(), list = GUIManager.GetMenu<Menu_Debug>(),
			detail = GUIManager.GetMenu<Menu_Libra>();

		home.OpenPanel();
		list.OpenPanel();
		detail.OpenPanel();
		UnityHost.RunFrame();

		Assert.True(home.gameObject.activeSelf && list.gameObject.activeSelf && detail.gameObject.activeSelf);
		// Only the last panel opened takes input; the two beneath it stay open but disabled.
		Assert.Equal(new[] { false, false, true }, new[] { home.ControllerEnabled, list.ControllerEnabled, detail.ControllerEnabled });

		detail.ClosePanel();
		UnityHost.RunFrame();

		Assert.False(detail.gameObject.activeSelf);
		Assert.Equal(EX2D_GUIController.State.Closed, detail.CurrentState);
		// Closing the top panel hands input to the panel directly beneath it, not to the first one
		// opened.
		Assert.Equal(new[] { false, true, false }, new[] { home.ControllerEnabled, list.ControllerEnabled, detail.ControllerEnabled });

		list.ClosePanel();
		UnityHost.RunFrame();

		Assert.True(home.ControllerEnabled);
		Assert.Equal(EX2D_GUIController.State.Opened, home.CurrentState);
	}

	[Fact]
	public void GoingHomeClearsTheHistorySoEveryPanelKeepsInputAndTheNextPanelStartsANewOne()
	{
		UIScene(typeof(Menu_Template), typeof(Menu_Debug), typeof(Menu_Libra));
		EX2D_GUIController home = GUIManager.GetMenu<Menu_Template>(), list = GUIManager.GetMenu<Menu_Debug>(),
			face = GUIManager.GetMenu<Menu_Libra>();
		home.OpenPanel();
		list.OpenPanel();
		UnityHost.RunFrame();

		// What ShowHome does after its fade: clear the stack, then open the face panel.
		GUIManager.I.ClearStack();
		face.OpenPanel();
		UnityHost.RunFrame();

		// With the stack cleared, the earlier panels are no longer under face, so opening face
		// takes input from none of them.
		Assert.True(home.ControllerEnabled && list.ControllerEnabled && face.ControllerEnabled);

		face.ClosePanel();
		UnityHost.RunFrame();

		// Closing face leaves the earlier panels with input, since face began a new history.
		Assert.True(home.ControllerEnabled && list.ControllerEnabled);
		Assert.False(face.gameObject.activeSelf);
	}

	[Fact]
	public void ReturningToTheTitleClosesEveryPanel()
	{
		UIScene(typeof(Menu_Template), typeof(Menu_Debug));
		EX2D_GUIController home = GUIManager.GetMenu<Menu_Template>(), list = GUIManager.GetMenu<Menu_Debug>();
		home.OpenPanel();
		list.OpenPanel();
		UnityHost.RunFrame();

		// What ReturnTitle does after its fade.
		GUIManager.CloseAllPanel();
		GUIManager.I.ClearStack();
		// A frame passes so the closing panels finish before their state is checked.
		UnityHost.RunFrame();

		foreach (var menu in new[] { home, list }) {
			Assert.False(menu.gameObject.activeSelf);
			Assert.Equal(EX2D_GUIController.State.Closed, menu.CurrentState);
		}
	}
}
