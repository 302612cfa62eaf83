// Stand-in of the Unify-wiki ComboBox script: an IMGUI drop-down list.
using UnityEngine;

/// <summary>A button showing the chosen entry; clicking it opens the list below it, clicking an entry chooses it and closes the list.</summary>
public class ComboBox
{
	Rect rect;
	GUIContent buttonContent;
	GUIContent[] listContent;
	string buttonStyle, boxStyle;
	GUIStyle listStyle;
	bool open;
	int selected;

	public ComboBox(Rect rect, GUIContent buttonContent, GUIContent[] listContent, string buttonStyle, string boxStyle, GUIStyle listStyle)
	{
		this.rect = rect;
		this.buttonContent = buttonContent;
		this.listContent = listContent;
		this.buttonStyle = buttonStyle;
		this.boxStyle = boxStyle;
		this.listStyle = listStyle;
	}

	/// <summary>Draws the box (call from OnGUI) and returns the index of the chosen entry.</summary>
	public int Show()
	{
		if (GUI.Button(rect, buttonContent, buttonStyle)) open = !open;
		if (!open) return selected;
		var list = new Rect(rect.x, rect.y + rect.height, rect.width, rect.height * listContent.Length);
		GUI.Box(list, string.Empty, boxStyle);
		for (int i = 0; i < listContent.Length; i++) {
			if (!GUI.Button(new Rect(list.x, list.y + i * rect.height, list.width, rect.height), listContent[i], listStyle)) continue;
			selected = i;
			buttonContent = listContent[i];
			open = false;
		}
		return selected;
	}
}
