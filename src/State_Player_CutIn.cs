/*
 * Plays a timed cut-in for the player. On entry the player model and weapon renderers move to the
 * CutIn layer; the host gets the upper camera and every other player the lower one, which is set
 * to the weapon's motion and played, and the title logo and backgrounds are shown. Update widens
 * the camera viewport from zero, hides the title and slides the viewport off from 1.4 s, and
 * returns to the previous state at 1.6 s. OnExit restores the layers, hides the title if Update
 * has not, and disables the camera.
 */
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// カットインのステート。
/// </summary>
public class State_Player_CutIn : State<CharacterBase> {
	/// <summary>
	/// Update returns to the previous state once _time reaches this many seconds.
	/// </summary>
	public const float Duration = 1.6f;

	/// <summary>
	/// Seconds the viewport takes to slide in at the start and to slide out after 1.4 s.
	/// </summary>
	private const float slideTime = 0.2f;

	private CutInCameraController _cutInCameraController;
	private Camera _cutInCamera;
	private float _time;
	/// <summary>
	/// Keeps HideTitle to a single call, from Update at 1.4 s or from OnExit, whichever comes
	/// first.
	/// </summary>
	private bool _hiding;

	new public Player Owner {
		get { return (Player)base.Owner; }
	}

	/// <summary>
	/// Also decides the edge the viewport slides from: left for upper, right for lower.
	/// </summary>
	public CutInCameraType CameraType {
		get { return Singleton<CoopManager>.I.IsHostPlayer(Owner.Id) ? CutInCameraType.UpperCamera : CutInCameraType.LowerCamera; }
	}

	/// <summary>
	/// Final viewport width as a fraction of the screen: 1 when the battle camera's aspect is 1 or
	/// less, otherwise 0.6.
	/// </summary>
	float CutInWidth {
		get { return Singleton<BattleManager>.I.BattleCamera.CachedCamera.aspect <= 1f ? 1f : 0.6f; }
	}

	public override void OnEnter() {
		base.OnEnter();

		_time = 0;
		_hiding = false;

		Owner.CacheTrans.Find("Model/Skeleton(Clone)").gameObject.layer = Layers.GetLayer("CutIn");
		foreach (var rend in Owner.WeaponControl.Weapon.GetComponentsInChildren<Renderer>()) {
			rend.gameObject.layer = Layers.GetLayer("CutIn");
		}

		string path = CameraType == CutInCameraType.UpperCamera ? "Camera/UpperCutInCameraController" : "Camera/LowerCutInCameraController";
		_cutInCameraController = UnityUtils.GetComponent<CutInCameraController>(UnityUtils.FindGameObject(path, true), true);
		switch (Owner.Parameter.WeaponParam.GetWeaponType()) {
			case WeaponParameter.TYPE.BLADE:
				_cutInCameraController.ChangeMoitonType(CutInCameraMoitonType.Blade);
				break;
			case WeaponParameter.TYPE.LANCE:
				_cutInCameraController.ChangeMoitonType(CutInCameraMoitonType.Lance);
				break;
			case WeaponParameter.TYPE.HAMMER:
				_cutInCameraController.ChangeMoitonType(CutInCameraMoitonType.Hammer);
				break;
			case WeaponParameter.TYPE.GLOVE:
				_cutInCameraController.ChangeMoitonType(CutInCameraMoitonType.Glove);
				break;
			case WeaponParameter.TYPE.ROD:
				_cutInCameraController.ChangeMoitonType(CutInCameraMoitonType.Rod);
				break;
			// Unlisted weapon types log an error and fall back to the blade motion.
			default:
				Debug.LogError("This weapon has no cut-in motion!");
				_cutInCameraController.ChangeMoitonType(CutInCameraMoitonType.Blade);
				break;
		}
		_cutInCameraController.Play();

		_cutInCamera = _cutInCameraController.GetComponentInChildren<Camera>();
		_cutInCamera.enabled = true;

		ShowTitle();

		// The viewport starts with zero width at the left edge for the upper camera and at the
		// right edge for the lower one.
		if (CameraType == CutInCameraType.UpperCamera) {
			var rect = _cutInCamera.rect;
			rect.width = 0;
			rect.x = 0;
			_cutInCamera.rect = rect;
		}
		else if (CameraType == CutInCameraType.LowerCamera) {
			var rect = _cutInCamera.rect;
			rect.width = 0;
			rect.x = 1;
			_cutInCamera.rect = rect;
		}

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("CutIn"), true);
	}

	public override void OnExit() {
		base.OnExit();

		if (!_hiding) {
			_hiding = true;
			HideTitle();
		}

		Owner.CacheTrans.Find("Model/Skeleton(Clone)").gameObject.layer = Layers.GetLayer("StageObject");
		foreach (var rend in Owner.WeaponControl.Weapon.GetComponentsInChildren<Renderer>()) {
			rend.gameObject.layer = Layers.GetLayer("Default");
		}

		_cutInCamera.enabled = false;

		_cutInCamera = null;
		_cutInCameraController = null;

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("CutIn"), false);
	}

	void Update() {
		_time += Time.deltaTime;

		if (_time >= Duration) {
			Owner.State.Change(Owner.State.Prev);
			return;
		}

		// Slide-in: the width grows linearly to CutInWidth over slideTime and then holds. Example:
		// with CutInWidth 0.6 at _time 0.1, 0.1 / 0.2 = 0.5 gives width 0.3, and the lower
		// camera's x becomes 0.7 so its right edge stays on the screen edge.
		if (_time < 1.4f) {
			Rect rect = _cutInCamera.rect;

			rect.width = Mathf.Lerp(0f, CutInWidth, Mathf.Clamp01(_time / slideTime));

			if (CameraType == CutInCameraType.LowerCamera) {
				rect.x = 1f - rect.width;
			}

			_cutInCamera.rect = rect;
		}
		else if (_time >= 1.4f) {
			if (!_hiding) {
				_hiding = true;
				HideTitle();
			}

			var rect = _cutInCamera.rect;

			rect.width = Mathf.Lerp(0f, CutInWidth, Mathf.Clamp01(_time / slideTime));
			if (CameraType == CutInCameraType.UpperCamera) {
				rect.x = Mathf.Clamp01((_time - 1.4f) / slideTime);
			}
			else if (CameraType == CutInCameraType.LowerCamera) {
				rect.x = 1f - rect.width - Mathf.Clamp01((_time - 1.4f) / slideTime);
			}

			_cutInCamera.rect = rect;
		}
	}

	/// <summary>
	/// Each frame the controller's position goes through the owner's TransformPoint, its rotation
	/// is premultiplied by the owner's rotation, and the before and after positions are logged.
	/// </summary>
	private void LateUpdate() {
		string before = _cutInCameraController.transform.position.ToString();

		_cutInCameraController.transform.position = Owner.CacheTrans.TransformPoint(_cutInCameraController.transform.position);
		_cutInCameraController.transform.rotation = Owner.CacheTrans.rotation * _cutInCameraController.transform.rotation;
		
		Debug.Log(string.Format("{0} -> {1}", before, _cutInCameraController.transform.position.ToString()));
	}

	void ShowTitle() {
		AllSlingUI.I.Logo.Show();

		AllSlingUI.I.BackgroundSwitch.gameObject.SetActive(true);
		GameObject current = AllSlingUI.I.BackgroundSwitch.Current;
		foreach (var bg in current.GetComponentsInChildren<AllSlingBackground>()) {
			bg.Show();
		}
	}

	/// <summary>
	/// The logo hides at once; the background switch is deactivated only after every background's
	/// hide instruction completes, in a coroutine run on this component.
	/// </summary>
	void HideTitle() {
		AllSlingUI.I.Logo.Hide();

		var yields = new List<YieldInstruction>();
		GameObject current = AllSlingUI.I.BackgroundSwitch.Current;
		foreach (var bg in current.GetComponentsInChildren<AllSlingBackground>()) {
			yields.Add(bg.Hide());
		}

		UnityUtils.InvokeAfterCoroutine(this, UnityUtils.WaitAll(this, yields), delegate {
			AllSlingUI.I.BackgroundSwitch.gameObject.SetActive(false);
		});
	}
}
