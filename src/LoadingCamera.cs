/*
 * Flies the loading camera along iTween paths taken from the stage's map parameters. OnStart snaps
 * the camera and a look target to the first nodes of the paths at pathCount and tweens both.
 * OnComplete moves to the next index, wrapping round, and calls OnStart again. This loops until
 * OnStop. Each tween update turns the camera smoothly toward the look target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadingCamera : MonoBehaviour
{
	[SerializeField] private bool debugMode;
	private List<iTweenPath> movePaths = new List<iTweenPath>();
	private List<iTweenPath> lookPaths = new List<iTweenPath>();
	private int pathCount;

	// 回転の速さ
	[SerializeField] private float rotateDamping = 6.0f;
	[SerializeField] private float moveSpeed = 10.0f;
	
	private Camera loadingCamera;
	private GameObject lookTarget;
	private Action OnCompleteEffect;


	/// <summary>
	/// Runs once, on the first OnStart. The move and look lists are read by the same index, so the
	/// look list needs at least as many entries as the move list.
	/// </summary>
	private void Initialize()
	{
		// シード生成
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;

		movePaths.Clear();
		movePaths = Singleton<Stage>.I.mapParam.cameraMovePaths;
		lookPaths = Singleton<Stage>.I.mapParam.cameraLookPaths;

		// 取得したパスからランダムに選出
		pathCount = UnityEngine.Random.Range(0, this.movePaths.Count);

		// ローディングカメラ取得
		loadingCamera = this.camera;
	}

	/// <summary>
	/// カメラを変更する
	/// </summary>
	private void ChangeCamera(bool crossFade)
	{
		// Coming from BLACK, the cross-fade waits one second and the loading tips are hidden after
		// that same second. When the camera is already LOADING, nothing changes, which is the case
		// on every looped restart.
		if(Singleton<BattleManager>.I.CurrentCamera == BattleManager.CAMERA.BLACK) {
			// ブラックの場合
			Singleton<BattleManager>.I.DoCrossFadeCamera(BattleManager.CAMERA.BLACK, BattleManager.CAMERA.LOADING, 0.5f, 1f);
			Invoke("OnStartBlackCameraFadeIn", 1f);
		} else if(Singleton<BattleManager>.I.CurrentCamera != BattleManager.CAMERA.LOADING){
			if(crossFade) {
				Singleton<BattleManager>.I.DoCrossFadeCamera(Singleton<BattleManager>.I.CurrentCamera, BattleManager.CAMERA.LOADING, 0.5f, 0f);
			} else {
				Singleton<BattleManager>.I.ChangeCamera(BattleManager.CAMERA.LOADING);
			}
		}
	}

	private void OnStartBlackCameraFadeIn()
	{
		Singleton<GUIManager>.I.DispLoadingTips(false);
		Singleton<GUIManager>.I.DispBattleHelp
			( false /*disp*/,UICharaFace.FACE_TYPE.BORIS_NORMAL /*face*/, -1 /*id*/, string.Empty /*message*/,
		          null /*OnFinished*/, true /*SkipConfirmDLC*/ );
	}

	/// <summary>
	/// カメラの移動を開始する
	/// </summary>
	/// <param name="crossFade">フェード使用時はtrue</param>
	public void OnStart(bool crossFade = false)
	{
		Singleton<GUIManager>.I.DispConnecting( true );

		// Created on demand, since OnStop destroys it and a later OnStart needs a new one.
		if(lookTarget == null) {
			// 動的生成
			lookTarget = new GameObject("LoadingCamera_LookTarget");
		}

		// 初回はここで初期化
		if(loadingCamera == null) { Initialize(); }

		// 取得したパスが0以上の場合
		if(this.movePaths.Count != 0)
		{
			ChangeCamera(crossFade);

			iTweenPath currentPath = this.movePaths[pathCount];
			iTweenPath currentlookPath = this.lookPaths[pathCount];
			
			// 初期位置を移動パスの最初の場所へ設定
			this.transform.position = currentPath.nodes[0];
			// 次の焦点にする場所を1つ目へ
			this.lookTarget.transform.position = currentlookPath.nodes[0];

			// Snapping the rotation here means the Slerp in OnUpdateRotation starts out already
			// aimed at the target.
			Quaternion rot = Quaternion.LookRotation(lookTarget.transform.position - transform.position);
			this.transform.rotation = rot;
			
			// With linear easing, moveSpeed is the duration of one pass in seconds, so larger
			// values fly slower. The callbacks are found by method name on this object.
			iTween.MoveTo(this.gameObject, iTween.Hash(
				"path", currentPath.nodes.ToArray(),
				"time", moveSpeed,
				"easetype", iTween.EaseType.linear,
				"oncomplete", "OnComplete",
				"onupdate", "OnUpdateRotation"
			));

			iTween.MoveTo(lookTarget, iTween.Hash(
				"path", currentlookPath.nodes.ToArray(),
				"time", moveSpeed,
				"easetype", iTween.EaseType.linear
			));
		}
	}

	public void OnStop( Action onComplete = null )
	{
		Singleton<GUIManager>.I.DispConnecting( false );
		// Only the camera's tween is stopped. The look target's tween ends when the target is
		// destroyed.
		iTween.Stop(this.gameObject);

		// 焦点の削除
		GameObject.Destroy(lookTarget);
		if( onComplete != null ) onComplete();
	}

	private void OnComplete()
	{
		// パス番号を1つ進める
		if(++pathCount >= this.movePaths.Count) { pathCount = 0; }

		// 焦点の位置を動かすのを止める
		iTween.Stop(lookTarget);
		
		OnStart();
	}

	private void OnUpdateRotation()
	{
		// 回転量
		Quaternion dirQuat = Quaternion.LookRotation(lookTarget.transform.position - this.transform.position);
		// Each frame covers deltaTime × rotateDamping of the remaining angle. At 60 fps with
		// damping 6, that is one tenth.
		this.transform.rotation = Quaternion.Slerp(this.transform.rotation, dirQuat, Time.deltaTime * rotateDamping);
	}
}
