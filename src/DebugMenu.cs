/*
 * Immediate-mode debug overlay singleton. A toggle button opens a column of named flags, each
 * drawn as a check box or slider that writes straight into its val field every frame. Other code
 * reads these values by name through GetFlag and GetValue, which return the first entry with that
 * name, or false and 0 when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugMenu : Singleton<DebugMenu>
{
	#region Public

	public enum INTERFACE
	{
		CHECK_BOX,
		SLIDER,

		MAX_NUM,
	}

	[System.Serializable]
	public class Flag
	{
		public INTERFACE ui = INTERFACE.CHECK_BOX;
		public string name = string.Empty;
		public int val = 0;
		public int slider_min = 0;
		public int slider_max = 100;
	}
	#endregion

	#region Private

	private bool show_menu = false;

	// メニュー表示ボタン位置.
	public Vector2 Debug_Button_Pos = new Vector2( 0.0f, 0.0f );

	// メニュー表示ボタンサイズ.
	public Vector2 Debug_Button_Size = new Vector2( 100.0f, 20.0f );

	// ON/OFFフラグ登録用リスト.
	public List<Flag> flags = new List<Flag>();

	#endregion

	#region Public Method

	public bool GetFlag(string name)
	{
		foreach (var flag in flags)
		{
			if (flag.name == name)
			{
				// A check box stores 1 for on and 0 for off, so a slider flag reads true only when
				// its value is exactly 1.
				return flag.val == 1;
			}
		}
		
		return false;
	}

	public int GetValue( string name )
	{
		foreach (var flag in flags)
		{
			if (flag.name == name)
			{
				return flag.val;
			}
		}
		
		return 0;
	}
	
	void OnGUI()
	{
		// A negative depth draws this GUI above OnGUI output with higher depth.
		GUI.depth = -100;

		if (show_menu == false) 
		{
			// メニューを開く.
			if ( GUI.Button(new Rect(Debug_Button_Pos.x, Debug_Button_Pos.y, Debug_Button_Size.x, Debug_Button_Size.y), "ShowDebug") )
			{
				show_menu = true;
			}
		}
		else
		{
			// メニューを閉じる.
			if (GUI.Button(new Rect( 0.0f, 0.0f, Debug_Button_Size.x, Debug_Button_Size.y ), "HideDebug"))
			{
				show_menu = false;
			}

			// Each row is one button-sized cell for the label, with its control in the cell to its
			// right. For example, with size 100x20, row 0 spans y 20 to 40 and its control spans x
			// 100 to 200.
			Rect menu = new Rect( 0.0f, 0.0f + Debug_Button_Size.y, Debug_Button_Size.x, Debug_Button_Size.y );

			for( int i = 0; i < flags.Count; ++i )
			{
				// Null entries are skipped and take no row.
				if( flags[ i ] == null )
				{
					continue;
				}
				GUI.Label(menu, flags[i].name);

				switch( flags[ i ].ui )
				{
				case INTERFACE.CHECK_BOX:
					Rect checkBox = new Rect( menu.x + menu.width, menu.y, menu.width, menu.height );

					bool check = GUI.Toggle(checkBox, flags[i].val == 1, string.Empty);
					flags[i].val = check ? 1 : 0;
					break;

				case INTERFACE.SLIDER:
					Rect slider = new Rect( menu.x + menu.width, menu.y, menu.width, menu.height );
					// The float result is truncated toward zero, so a slider at 42.9 stores 42.
					flags[i].val = (int)GUI.HorizontalSlider( slider, (float)flags[i].val, (float)flags[i].slider_min, (float)flags[i].slider_max );

					break;
				}

				menu = new Rect(menu.x, menu.y + menu.height, menu.width, menu.height);
			}
		}
	}
	#endregion


	#region singleton implement

	protected override void Initialize()
	{
	}

	#endregion
}
