/*
 * Fades the screen to or from black or white using two full-screen PlaneFilter objects created at
 * initialization. SetFade sets the starting alpha and a step of 1 / frame. Update then moves the
 * chosen colour's alpha by that step each frame, clamped to 0–1, and after frame updates snaps it
 * to the end value and clears the fade flag. SetFilter sets alphas at once without fading, and
 * IsFade reports whether a fade is running.
 */
using UnityEngine;

/// <summary>
/// フェード管理クラス
/// </summary>
public class FadeManager : Singleton<FadeManager> {

	// フェードタイプ
	private FADE_TYPE m_FadeType;

	// フェードカラータイプ
	private FADE_COLOR m_FadeColorType;

	// フェード時間
	private float m_FadeTime;

	// フェード時間（現在）
	private float m_FadeTimeNow;

	// フェード速度
	private float m_FadeSpeed;

	// フェード黒アルファ値
	private float m_FadeAlphaB;

	// フェード白アルファ値
	private float m_FadeAlphaW;

	// フェードさせているか
	private bool m_IsFade;

	//プレーンフィルター
	private PlaneFilter m_WhiteFilter;
	private PlaneFilter m_BlackFilter;

	// デバッグ表示有無
	public bool m_IsDebug;
	
	//-----------------------------------------------
	protected override void Initialize () 
	{
		
		// プレーンフィルターの生成
		CreateFilter();
	}
	
	//-----------------------------------------------
	void Start () 
	{

	}
	
	//-----------------------------------------------
	void Update () 
	{
		// Progress counts Update calls, not seconds, so a fade's duration depends on frame rate.
		if(m_IsFade) 
		{
			// 設定フレーム数より前なら
			if(m_FadeTimeNow < m_FadeTime)
			{
				
				// Example: frame 30 gives a step of about 0.033; the first 30 updates step the
				// alpha and the 31st snaps it.
				float speed = m_FadeSpeed;
				
				// 速度計算
				switch(m_FadeType)
				{
					case FADE_TYPE.IN:
					
						if(m_FadeColorType == FADE_COLOR.BLACK) {
							m_FadeAlphaB -= speed;
							if(m_FadeAlphaB < 0f) {
								m_FadeAlphaB = 0f;
							}
						} else if(m_FadeColorType == FADE_COLOR.WHITE) {
							m_FadeAlphaW -= speed;
							if(m_FadeAlphaW < 0f) {
								m_FadeAlphaW = 0f;
							}
						}
						
						break;
					
					case FADE_TYPE.OUT:
					
						if(m_FadeColorType == FADE_COLOR.BLACK) {
							m_FadeAlphaB += speed;
							if(m_FadeAlphaB > 1f) {
								m_FadeAlphaB = 1f;
							}
						} else if(m_FadeColorType == FADE_COLOR.WHITE) {	
							m_FadeAlphaW += speed;
							if(m_FadeAlphaW > 1f) {
								m_FadeAlphaW = 1f;
							}
						}
						
						break;
				}
			}
			// フェード終わり処理
			else 
			{
				
				// フェード終了
				m_IsFade = false;

				// With frame 0 the step is infinite (float division) and the very first update
				// lands here, so the fade finishes at once.
				switch(m_FadeType)
				{
					case FADE_TYPE.IN:
						
						if(m_FadeColorType == FADE_COLOR.BLACK) {
							m_FadeAlphaB = 0f;
						} else if(m_FadeColorType == FADE_COLOR.WHITE) {
							m_FadeAlphaW = 0f;
						}
						
						break;
						
					case FADE_TYPE.OUT:
					
						if(m_FadeColorType == FADE_COLOR.BLACK) {
							m_FadeAlphaB = 1f;
						} else if(m_FadeColorType == FADE_COLOR.WHITE) {
							m_FadeAlphaW = 1f;
						}
						
						break;
				}
			}

			// フェード色設定
			m_BlackFilter.Alpha = m_FadeAlphaB;
			m_WhiteFilter.Alpha = m_FadeAlphaW;

			// フレーム加算
			m_FadeTimeNow++;
		}
	}
	
	//-----------------------------------------------
	void OnGUI()
	{
		if(m_IsDebug)  {
			// Debug labels start at y 96 and move down 16 pixels each.
			int y = 80;
			GUI.Label(new Rect(0, y+=16, 600, 300), "FadeTime    : " + m_FadeTime);
			GUI.Label(new Rect(0, y+=16, 600, 300), "FadeTimeNow : " + m_FadeTimeNow);
			GUI.Label(new Rect(0, y+=16, 600, 300), "FadeAlphaB  : " + m_FadeAlphaB);
			GUI.Label(new Rect(0, y+=16, 600, 300), "FadeAlphaW  : " + m_FadeAlphaW);
		}
	}
	
	//-----------------------------------------------
	// フェードセット
	public void SetFade(FADE_TYPE type, FADE_COLOR col_type, float frame)
	{
		// フェードフラグ
		m_IsFade = true;
		
		// フェード初期化
		m_FadeAlphaB = m_FadeAlphaW = 0f;
		
		// Both alphas are zeroed first, so a new fade clears the other colour; a fade in starts
		// fully opaque and a fade out starts clear.
		switch(type)
		{
			case FADE_TYPE.IN:
				if(col_type == FADE_COLOR.BLACK) {
					m_FadeAlphaB = 1f;
				} else if(col_type == FADE_COLOR.WHITE) {
					m_FadeAlphaW = 1f;
				}
				break;
			
			case FADE_TYPE.OUT:
				if(col_type == FADE_COLOR.BLACK) {
					m_FadeAlphaB = 0f;
				} else if(col_type == FADE_COLOR.WHITE) {
					m_FadeAlphaW = 0f;
				}
				break;
		}

		// パラメータ設定
		m_FadeType = type;
		m_FadeColorType = col_type;
		m_FadeTime = frame;
		m_FadeTimeNow = 0;
		m_FadeSpeed = 1f / frame;
	}

	//-----------------------------------------------
	// フェードフィルター描画ON/OFF
	public void SetFilter(FADE_COLOR col_type , bool flag) {
		if (m_BlackFilter == null || m_WhiteFilter == null) {
			return;
		}

		// Turning a colour on clears the other, turning it off leaves the other alone; m_IsFade is
		// untouched, so a running fade overwrites these on its next update.
		if (flag) {
			switch (col_type) {
			case FADE_COLOR.BLACK:
				m_FadeAlphaB = 1f;
				m_FadeAlphaW = 0f;
				break;

			case FADE_COLOR.WHITE:
				m_FadeAlphaB = 0f;
				m_FadeAlphaW = 1f;
				break;
			}
		} else {
			switch (col_type) {
			case FADE_COLOR.BLACK:
				m_FadeAlphaB = 0f;
				break;

			case FADE_COLOR.WHITE:
				m_FadeAlphaW = 0f;
				break;
			}
		}
		// フェード色設定
		m_BlackFilter.Alpha = m_FadeAlphaB;
		m_WhiteFilter.Alpha = m_FadeAlphaW;
	}
	
	//-----------------------------------------------
	// フェードしているか
	public bool IsFade()
	{
		return m_IsFade;
	}
	
	//-----------------------------------------------
	// プレーンフィルターの生成
	public void CreateFilter()
	{
		// フィルター生成
		if(m_BlackFilter == null) {
			// Each filter is created only once as a child of this object, starting fully
			// transparent.
			GameObject black = new GameObject("BlackFilter");
			m_BlackFilter = black.AddComponent<PlaneFilter>();
			m_BlackFilter.transform.parent = this.transform;
			m_BlackFilter.TexColor = new Color(0f, 0f, 0f, 0f);
            m_BlackFilter.IsDraw = true;
			DontDestroyOnLoad(m_BlackFilter);
		}
		
		if(m_WhiteFilter == null) {
			GameObject white = new GameObject("WhiteFilter");
			m_WhiteFilter = white.AddComponent<PlaneFilter>();
			m_WhiteFilter.transform.parent = this.transform;
			m_WhiteFilter.TexColor = new Color(1f, 1f, 1f, 0f);
            // The white filter is created with IsDraw on, like the black filter.
            m_WhiteFilter.IsDraw = true;
			DontDestroyOnLoad(m_WhiteFilter);
		}
	}
}
