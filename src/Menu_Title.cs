/*
 * Slides the title background in from 400 units left of a target anchor each time the panel opens,
 * either the upper or the lower anchor. Both pre-close and closed reset the choice to lower, so
 * SetPositionUpper must be called before every open that should use the upper anchor.
 */
using UnityEngine;

public class Menu_Title : EX2D_GUIController
{
	public GameObject	TitleBg;
	public TextMesh		TitleTextMesh;

	[SerializeField]
	private Transform upperPosition;
	[SerializeField]
	private Transform lowerPosition;
	private Transform currentPosition;

	[SerializeField]
	private bool debugPositionUpper = false;

	void Awake()
	{
		// Lower is the default until SetPositionUpper is called.
		currentPosition = lowerPosition;
	}

	public override void OnOpened()
	{
		base.OnOpened();

		TitleBg.transform.localPosition = currentPosition.localPosition.AddX(-400);
		iTween.MoveTo(TitleBg, iTween.Hash(
			"position", currentPosition,
			"time", 0.4f));
	}

	protected override void OnPreClose()
	{
		SetPositionLower();
		base.OnPreClose();
	}

	public override void OnClosed()
	{
		SetPositionLower();
		base.OnClosed();
	}

	public void Close()
	{
		base.Close("None");
	}

	public void SetPositionUpper()
	{
		currentPosition = upperPosition;
	}
	public void SetPositionLower()
	{
		currentPosition = lowerPosition;
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{

		// 移動中だったらモーションを止める
		if (this.TitleBg.transform.localPosition != this.currentPosition.localPosition)
		{
			iTween.Stop(this.TitleBg);
		}

		this.TitleBg.transform.localPosition = this.currentPosition.localPosition;
	}

	void OnDrawGizmos()
	{
		// Edit-mode preview only: debugPositionUpper picks which anchor is shown in the scene
		// view.
		if (Application.isPlaying)
			return;

		currentPosition = debugPositionUpper ? upperPosition : lowerPosition;
		TitleBg.transform.localPosition = currentPosition.localPosition;
	}
}
