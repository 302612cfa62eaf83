/*
 * Draws a player's combo counter as a floating label and number above that player, and flies combo
 * trails between players when a combo is inherited. Initialize subscribes to the owner's combo
 * counter events so each change rewrites the number. Every frame, LateUpdate decides visibility,
 * turns the number toward the battle camera, scales it to a steady screen size and bobs it above
 * the owner. InheritBulletEffectTo launches up to six trails, each built by ComboBullet as an
 * iTween-driven Bezier flight that ends in an inherit effect on the target.
 */
using System;
using System.Collections;
using UnityEngine;

public class ComboUI : MonoBehaviour
{
	private const float SCALE = 0.015f;
	private const float UPDOWN = 0.02f;	// 上下運動の値
	private const float UPDOWN_FREQUENCY = 0.75f; // 上下運動の周波数

	/// <summary>
	/// One generator is used by every instance for the trail offsets.
	/// </summary>
	private static readonly System.Random bulletRandom = new System.Random();

	[SerializeField]
	private exSpriteFont		num;
	[SerializeField]
	private ComboNumbers		comboNum;
	[SerializeField]
	private exSprite			label;

	public Transform CacheTrans { get; private set; }
	public Player Owner { get; set; }
	private float				height;
	private NewBattleCamera		cam;
	/// <summary>
	/// Starts true so the Hide at the end of Initialize is not skipped by Hide's early return and
	/// really disables both renderers.
	/// </summary>
	private bool				isShowing = true;

	public void Initialize(Player owner) {
		cam = Singleton<BattleManager>.I.BattleCamera;
		Owner = owner;
		// Cached once; LateUpdate places the number at this height above the owner's position.
		height = Owner.MaxBound.y;

		CacheTrans = num.transform;

		Owner.ComboCounter.ComboCountChanged += delegate(object sender, EventArgs e) {
			UpdateComboCount();
		};

		Owner.ComboCounter.ComboCountInheritFrom += delegate(object sender, ComboCountInheritEventArgs e) {
			UpdateComboCount();
		};

		Owner.ComboCounter.ComboCountInheritTo += delegate(object sender, ComboCountInheritEventArgs e) {
			UpdateComboCount();
		};

		// 最初は隠す
		Hide();
	}

	public void Hide() {
		if (!isShowing)
			return;

		isShowing = false;
		label.renderer.enabled = false;
		num.renderer.enabled = false;
	}

	public void Show() {
		if (isShowing)
			return;

		isShowing = true;
		label.renderer.enabled = true;
		num.renderer.enabled = true;
		// Showing again also clears the font intensity.
		num.SetFontIntensity(0);
	}

	private void UpdateComboCount() {
		// A missing counter leaves the text as it was; a Show here can be undone in the same frame
		// by LateUpdate when the count is zero or the owner should not show it.
		if (Owner.ComboCounter) {
			num.text = Owner.ComboCounter.ComboCount.ToString();
			num.Commit();
			Show();
		}
	}

	private void LateUpdate () {
		if (Owner == null)
			return;

		if (cam == null)
			return;

		if (!label.gameObject.activeSelf)
			return;

		if (!num.gameObject.activeSelf)
			return;

		// Any of these hides the counter: no combo, an inactive owner, a camera other than the
		// battle camera, or the owner being eaten; Show and Hide return early when the state
		// already matches, so renderers change only on a state change.
		if (Owner.ComboCounter.ComboCount <= 0
			|| !Owner.gameObject.activeInHierarchy
			|| Singleton<BattleManager>.I.CurrentCamera != BattleManager.CAMERA.BATTLE
			|| Owner.Status.IsEatenByMonster) {
			Hide();
		} else {
			Show();
		}

		// 常にカメラ向き
		CacheTrans.rotation = Quaternion.LookRotation(-cam.transform.forward);

		// 常に一定のスクリーンサイズを取る
		float distance = (CacheTrans.position - cam.transform.position).magnitude;
		// Scale grows with distance so the on-screen size stays fixed: at distance 10, 10 × 2 ×
		// tan(35°) ≈ 14, times SCALE gives about 0.21.
		const float camFov = (35f / 180f) * Mathf.PI;
		float height = distance * 2f * Mathf.Tan(camFov);
		Vector3 scale = Vector3.one * height * SCALE;

		// 反転のせいでコンボの矢印の向きが変わってしまうためX軸だけ反転を戻す
		scale = Vector3Utils.MergeX(scale, scale.x * -1);
		CacheTrans.localScale = Vector3.Lerp(CacheTrans.localScale, scale, 1);

		// 上下に配置（sin波）
		float h = this.height + Mathf.Sin(4.712389f * Time.time) * UPDOWN;
		float cameraWidht = -0.3f;
		// The lift is the cached bound field (not the local height above) plus a bob of ±UPDOWN,
		// and the -0.3 along the camera's right shifts the number to the camera's left of the
		// owner.
		Vector3 pos = Owner.CacheTrans.position + Vector3.up * h + cam.transform.right * cameraWidht;
		CacheTrans.position = Vector3.Lerp(CacheTrans.position, pos, 1);
	}

	public void InheritBulletEffectTo(Player otherPlayer, int inheritCount) {
		// At most six trails are launched; the link sound plays once even when the clamped count
		// is zero.
		inheritCount = Mathf.Clamp(inheritCount, 0, 6);
		Transform bulletEmitTrans = Owner.GetComponent<HumanBones>().RightHand.transform;
		for (int i = 0; i < inheritCount; i++) {
			// The trails fly from the giving player's counter to the hand of this player, who
			// takes the combo.
			ComboBullet(otherPlayer.UI.ComboUI.CacheTrans, bulletEmitTrans);
		}

		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Combo_Link);
	}

	/// <summary>
	/// Keeps each gradient colour's rgb, replaces only alpha, then commits.
	/// </summary>
	private void SetAlpha(float alpha) {
		num.botColor = new Color(num.botColor.r, num.botColor.g, num.botColor.b, alpha);
		num.topColor = new Color(num.topColor.r, num.topColor.g, num.topColor.b, alpha);
		num.Commit();
	}

	// コンボを受け継ぐときの弾生成（Time=0.6s）
	private  void ComboBullet(Transform from, Transform to) {
		System.Random rand = bulletRandom;
		// Each bullet draws one random lift and one side shift and adds both to all three inner
		// control points, so the whole path bulges the same way.
		Vector3 randomHeight = Vector3.up * AIUtil.NextFloat(rand, 0.5f, 2f);
		Vector3 randomWidth = Vector3.right * AIUtil.NextFloat(rand, -4f, 4f);
		BezierCurve curve = new BezierCurve(
			from.position,
			Vector3.Lerp(from.position, to.position, 0.25f) + randomHeight + randomWidth,
			Vector3.Lerp(from.position, to.position, 0.5f) + randomHeight + randomWidth,
			Vector3.Lerp(from.position, to.position, UPDOWN_FREQUENCY) + randomHeight + randomWidth,
			to.position
			);
		// The trail starts at the curve's first point, the source transform.
		EffectBase trail = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.Common_ComboTrail, curve.Evaluate(0));

		// 移動
		Hashtable moveParams = new Hashtable();
		moveParams.Add("from", 0f);
		moveParams.Add("to", 1f);
		moveParams.Add("time", 0.6f);
		// Each update rebuilds the curve from the current transform positions, so the trail
		// follows both ends as they move, while this bullet's random offsets stay fixed.
		moveParams.Add("onupdate", (Action<float>)((t) => {
			// 飛ばす
			curve = new BezierCurve(
				from.position,
				Vector3.Lerp(from.position, to.position, 0.25f) + randomHeight + randomWidth,
				Vector3.Lerp(from.position, to.position, 0.5f) + randomHeight + randomWidth,
				Vector3.Lerp(from.position, to.position, UPDOWN_FREQUENCY) + randomHeight + randomWidth,
				to.position
				);
			trail.CacheTrans.position = curve.Evaluate(t);
		}));
		moveParams.Add("easetype", iTween.EaseType.linear);
		// On arrival the trail is parented to the target and an inherit effect is spawned to chase
		// it; half a second later the trail is unparented and both effects are destroyed.
		moveParams.Add("oncomplete", (Action)(() => {
			// コンボ継承エフェクト
			trail.CacheTrans.parent = to;
			EffectBase effect = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.Common_ComboInheritedEffect, to.position);
			effect.GetComponent<Chaser>().Target = to;
			effect.Play();

			AIUtil.InvokeAfterSeconds(this, () => {
				trail.CacheTrans.parent = null;
				Singleton<EffectManager>.I.DestroyEffect(trail);
				Singleton<EffectManager>.I.DestroyEffect(effect);
			}, 0.5f);
		}));
		iTween.ValueTo(trail.gameObject, moveParams);
	}
}
