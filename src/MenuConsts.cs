/*
 * Read-only integer layout values: a start point of (-160, 200) and 110-unit margins in both
 * directions.
 */
using UnityEngine;


public static class MenuConsts {
	public static readonly int START_POSITION_Y = 200;
	public static readonly int START_POSITION_X = -160;
	public static readonly int MARGIN_WIDTH  = 110;
	public static readonly int MARGIN_HEIGHT = 110;
}
