/*
 * Plays the turn-start banner. Show snaps the bar tween to its right state and moves it to the
 * centre, then queues the "end" clip 1.65 seconds after the move finishes. Update deactivates the
 * bar and the skill label once that clip stops.
 */
using UnityEngine;

public class YourTurn : MonoBehaviour
{
	[SerializeField] private exSprite skillOkLabel;

	//　二、三のバーのトゥイーン
	[SerializeField] private ToggleTransformTweener yourTurnTween;

	//　二、三のバーのアニメーション
	[SerializeField] private Animation yourTurnAnimation;

	private bool isYourTurnEnding;

	void Update()
	{
		// The flag confines this check to after "end" has begun, so the "start" clip finishing
		// does not hide the banner.
		if(isYourTurnEnding && !yourTurnAnimation.isPlaying) {
			yourTurnAnimation.gameObject.SetActive( false );
			skillOkLabel.gameObject.SetActive( false );
			isYourTurnEnding = false;
		}
	}

	public void Init()
	{
		// 置き場所に移動して置いて置きましょう。
		yourTurnTween.Init();
	}

	public void Show(bool skillOk)
	{
		string type = string.Empty;
		// In coop mode the tween state names get a "Coop" suffix, so "Right" and "Center" become
		// "RightCoop" and "CenterCoop".
		if (Singleton<DataTransferManager>.I.CoopMode)
		{
			type = "Coop";
		}

		// The label shows only when skillOk is true, and Update later deactivates it together with
		// the bars.
		skillOkLabel.gameObject.SetActive( skillOk );

		// 二、三のバーの表示
		yourTurnAnimation.gameObject.SetActive( true );
		yourTurnAnimation.Play( "start" );

		// 右へ移動
		yourTurnTween.Set( "Right" + type );
								
		// センター移動の開始。
		// 移動完了から1.65秒後に二、三のバーを終了させる
		yourTurnTween.PlayTween( "Center" + type, (gameObject) => {
			// Invoke finds the method by its name string, so renaming EndShowYourTurnAnimation
			// would silently stop the banner from ending.
			base.Invoke( "EndShowYourTurnAnimation", 1.65f );
		});
	}

	private void EndShowYourTurnAnimation()
	{
		// Setting the flag together with starting "end" lets Update hide everything once this clip
		// finishes.
		isYourTurnEnding = true;
		yourTurnAnimation.Play( "end" );
	}
}
