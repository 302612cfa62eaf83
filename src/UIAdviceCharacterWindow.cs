/*
 * Shows and hides an advice window with a character face and a message. Show loads the face first
 * and slides the window to its Show pose only after the icon is ready; Hide slides it back to
 * Initial.
 */
using UnityEngine;

public class UIAdviceCharacterWindow : MonoBehaviour
{
	[SerializeField]
	private UICharaFace charaFace;
	[SerializeField]
	private TextMesh textMessage;
	[SerializeField]
	private ToggleTransformTweener windowTweener;

	private UICharaFace.FACE_TYPE _faceType = UICharaFace.FACE_TYPE.NONE;
	public UICharaFace.FACE_TYPE FaceType { set { _faceType = value; } }


	/// <summary>
	/// True as soon as a tween toward Show starts, because the tweener switches its current name at
	/// the start, not at the end.
	/// </summary>
	public bool IsShow
	{
		get
		{
			return windowTweener.CurrentTransformName == "Show";
		}
	}

	private void Awake()
	{
		Init();
	}

	public void Init()
	{
		// Only the text is cleared here; the window pose is reset by the tweener's Init.
		textMessage.text = string.Empty; // 空にしておき、Hideはさせない
		windowTweener.Init();
	}

	public void Show()
	{
		UICharaFace.FACE_TYPE main_type = UICharaFace.FACE_TYPE.NONE;
		// NONE means no face type has been assigned, so the cached face id is cast to a face type
		// instead.
		if (_faceType == UICharaFace.FACE_TYPE.NONE) {
			main_type = (UICharaFace.FACE_TYPE)Singleton<LocalCacheManager>.I.FaceId;
		} else {
			main_type = _faceType;
		}
		// The icon stays hidden until SetIcon runs its callback, which then shows it and starts
		// the slide.
		charaFace.FaceIconTrans.gameObject.SetActive(false);
		charaFace.SetIcon(main_type, delegate ()
		{
			charaFace.FaceIconTrans.gameObject.SetActive(true);
			windowTweener.PlayTween("Show");
		});
	}

	public void Hide()
	{
		windowTweener.PlayTween("Initial");
	}

	public void SetText(string text)
	{
		textMessage.text = text;
	}
}
