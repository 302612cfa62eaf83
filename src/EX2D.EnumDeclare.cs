/// <summary>
/// EX2Dのダイアログのスタイル
/// </summary>
public enum EX2D_DialogType
{
	/// <summary>
	/// Values are implicit positions (YESNO = 0, NONE = 8); append new styles before NONE only if
	/// no stored value relies on NONE.
	/// </summary>
	YESNO,			//!< YES/NOダイアログ
	OK,				//!< OKだけのダイアログ.長文はスクロールする
	INPUT,			//!< 入力ダイアログ
	CRYSTAL,		//!<　クリスタル画像付きOKダイアログ
	BOX_EXTEND,		//!< BOX拡張OKダイアログ
	INPUT_YESNO,	//!< 入力YESNOダイアログ
	AGE_INPUT,		//!< 年齢登録ダイアログ
	SELECT,			//!< 複数選択ダイアログ
	NONE,			//!< なんのダイアログにも属さないもの(ダイアログを後から親のパネルに切り替えるときに使う)
}
