/*
 * Projectile that sticks to the stage object it touches by attaching to that object's nearest
 * skinned bone. If it hits a sleeping bubble instead, it falls away as a physics body. It spins
 * while flying and pulses in scale once stuck. After failing, Update does nothing and physics
 * takes over.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class StickyBomb : MonoBehaviour
{
    public Vector3 Forward = Vector3.forward;
	/// <summary>
	/// Zero turns off the in-flight spin; this axis is also used for the torque applied on failure.
	/// </summary>
	public Vector3 RotationAxis = Vector3.zero;
	public float RotationSpeed = 720f;

	private bool _failed = false;
	
	public Transform CachedTransform { get; private set; }
	public Rigidbody CachedRigidbody { get; private set; }
	public Chaser CachedChaser { get; private set; }

	public StageObjectBase StickingTarget { get; private set; }
	public bool HasSticked { get { return this.StickingTarget != null; } }
	public bool HasFailed { get { return this._failed; } }
	
	
	void Awake()
	{
		this.CachedTransform = this.transform;
		this.CachedRigidbody = this.rigidbody;
		this.CachedChaser = this.GetComponent<Chaser>();
	}
    
	void Update()
	{
		if (this._failed) return;
		
		if (!this.HasSticked) {
			if (this.RotationAxis != Vector3.zero) {
				// Spins RotationSpeed degrees per second around RotationAxis in world space.
				this.transform.rotation = Quaternion.AngleAxis(this.RotationSpeed * Time.deltaTime, this.RotationAxis) * this.transform.rotation;
			}
		} else {
			// Swells to 1.3 and back during the first half of each second and holds at 1 for the
			// second half, because negative sine values are clamped to 0.
			this.transform.localScale = Vector3.one * (1 + Mathf.Max(0.3f * Mathf.Sin(Time.time * 2 * Mathf.PI), 0));
		}
    }

	void OnTriggerEnter(Collider otherCollider)
	{
		// Ignores its own collider and any contact after sticking or failing.
		if (otherCollider.gameObject == this.gameObject || this.HasSticked | this._failed) return;
		
		// シャボンがぶつかったら失敗
		if (otherCollider.transform.GetComponentInParent<SleepingBubble>()) {
			// A bubble anywhere in the collider's parents takes priority over sticking.
			this.Fail();
			return;
		}
		
		// Set before the bone search, so a target with no usable bones still counts as stuck: the
		// spin stops and the pulse starts, but the chaser is not retargeted.
		this.StickingTarget = otherCollider.transform.GetComponentInParent<StageObjectBase>();
		if (this.StickingTarget) {
			// ・全てのボーンが対象
			IEnumerable<Transform> transforms = this.StickingTarget.GetComponentsInChildren<SkinnedMeshRenderer>().SelectMany(mr => mr.bones);
			// ・一部のボーンが除外対象
			if (this.StickingTarget is Slime) {
				transforms = transforms.Where(t => t.name != "eye_L" && t.name != "eye_R");
			} else if (this.StickingTarget is Plant) {
				transforms = transforms.Where(t => !t.name.StartsWith("arm"));
			} else if (this.StickingTarget is UndeadKnight) {
				transforms = transforms.Where(t => !t.name.ToLower().StartsWith("core"));
			}
			
			// ・残ったボーンのうち最も近い位置にいるものを親に設定
			if (transforms.Any()) {
				// Sorts by squared distance, which gives the same order as true distance.
				transforms = transforms.OrderBy(t => (t.position - this.transform.position).sqrMagnitude).ToArray();
				Transform bone = transforms.First();
				// Offset and rotation are converted into the bone's local frame, without
				// accounting for bone scale, before the bone is handed to the chaser.
				Quaternion rot = Quaternion.Inverse(bone.rotation);
				this.CachedChaser.Position = rot * (this.transform.position - bone.position);
				this.CachedChaser.Rotation = (rot * this.transform.rotation).eulerAngles;
				this.CachedChaser.ChangeTarget(bone);
			}
		}
	}
	
	private void Fail()
	{
		this._failed = true;
		// The new layer, physics-driven rigidbody and solid collider let it tumble as debris;
		// acceleration mode ignores mass.
		this.gameObject.layer = LayerMask.NameToLayer("PhysicsEffect");
		this.CachedRigidbody.isKinematic = false;
		this.CachedRigidbody.useGravity = true;
		this.CachedRigidbody.AddForce(-this.Forward * 50 + Vector3.up * 100 + Random.onUnitSphere * 50, ForceMode.Acceleration);
		this.CachedRigidbody.AddTorque(this.RotationAxis * -200 + Random.onUnitSphere * 50, ForceMode.Acceleration);
		this.GetComponent<Collider>().isTrigger = false;
	}
}
