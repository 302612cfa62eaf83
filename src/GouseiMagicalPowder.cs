/*
 * Runs a powder particle through swappable states. It starts as fog that grows from startSize to
 * endSize. Fly switches it to a flying state pulled toward the blackhole until it gets too close
 * or too far away, when it destroys itself and raises PowderDisappeared. Update and OnTriggerEnter
 * forward to whichever state is current.
 */
using UnityEngine;
using System;

public class GouseiMagicalPowder : MonoBehaviour
{
	[SerializeField]
	private exSprite powderSprite;

	public Transform blackhole;

	public float startSize = 16.0f;
	public float endSize = 256.0f;
	public float scaleDuration = 1.0f;
	public float friction = 1.0f;

	public event Action<GouseiMagicalPowder> PowderDisappeared = delegate {};

	/// <summary>
	/// Time since this component started updating. It is not reset on a state change, so a new
	/// state sees the powder's total age.
	/// </summary>
	private float elapsedTime = 0.0f;

	private GouseiMagicalPowder.IPowderState currentState;

	private void Awake()
	{
		ChangeState<PowderStateFog>();
	}

	private void Update()
	{
		elapsedTime += Time.deltaTime;
		currentState.Update(Time.deltaTime, elapsedTime);
	}

	private void OnTriggerEnter(Collider other)
	{
		currentState.OnTriggerEnter(other);
	}

	public void Fly()
	{
		ChangeState<PowderStateFlying>();
	}

	public void ChangeState<T>() where T : PowderState, new ()
	{
		var newState = new T();
		newState.owner = this;
		// The event's current handler list is copied here, so only handlers added to
		// PowderDisappeared before this state change run when this state disappears.
		newState.Disappeared += PowderDisappeared;
		newState.Initialize();

		currentState = newState;
	}

	public interface IPowderState
	{
		void Update(float deltaTime, float elapsedTime);

		void OnTriggerEnter(Collider other);
	}

	public abstract class PowderState : IPowderState
	{
		public GouseiMagicalPowder owner;

		public event Action<GouseiMagicalPowder> Disappeared = delegate {};

		public abstract void Initialize();

		public void Update(float deltaTime, float elapsedTime)
		{
			UpdateImpl(deltaTime, elapsedTime);
		}

		public void OnTriggerEnter(Collider other)
		{
			OnTriggerEnterImpl(other);
		}

		protected abstract void UpdateImpl(float deltaTime, float elapsedTime);

		protected abstract void OnTriggerEnterImpl(Collider other);

		protected void Disappear()
		{
			// Unity destroys the object at the end of the frame, so handlers can still read owner.
			Destroy(owner.gameObject);

			Disappeared(owner);
		}
	}

	public class PowderStateFog : PowderState
	{
		private bool stoppable;

		public override void Initialize()
		{
			owner.powderSprite.width = owner.startSize;
			owner.powderSprite.height = owner.startSize;
			owner.powderSprite.Commit();
		}

		protected override void UpdateImpl(float deltaTime, float elapsedTime)
		{
			var ratio = elapsedTime / owner.scaleDuration;

			// Past scaleDuration the size stops changing and keeps its last value.
			if (ratio > 1.0f)
				return;

			if (ratio > 0.75f)
				stoppable = true;

			// This is a linear blend. With the default 16 and 256 over 1 s, half a second gives
			// 136.
			var val = owner.startSize * (1.0f - ratio) + owner.endSize * ratio; 

			owner.powderSprite.width = val;
			owner.powderSprite.height = val;
			owner.powderSprite.Commit();
		}

		protected override void OnTriggerEnterImpl(Collider other)
		{
			// Before 75% of scaleDuration, contacts with other powder are ignored. Any other
			// contact, or any contact after that point, slows the powder with drag equal to
			// friction.
			if (!stoppable && other.GetComponent<GouseiMagicalPowder>() != null)
				return;
			
			owner.rigidbody.drag = owner.friction;
		}
	}

	public class PowderStateFlying : PowderState
	{
		private const float forceCoefficient = 0.5f;

		private ConstantForce constantForce;

		private Vector3 defaultScale;

		public override void Initialize()
		{
			owner.collider.enabled = false;
			constantForce = owner.gameObject.AddComponent<ConstantForce>();
			SetForce();
			owner.powderSprite.width = 16.0f;
			owner.powderSprite.height = 16.0f;
			owner.rigidbody.drag = 0.1f;
			// Jumps to a random spot 100 to 1000 units out, with x and y taken from separately
			// drawn angles.
			owner.rigidbody.MovePosition(UnityEngine.Random.Range(100.0f, 1000.0f) * new Vector3(Mathf.Cos(UnityEngine.Random.Range(0.0f, 2 * Mathf.PI)), Mathf.Sin(UnityEngine.Random.Range(0.0f, 2 * Mathf.PI)), 0.0f));

			defaultScale = owner.transform.localScale;
		}

		private void SetForce()
		{
			// The force grows with the offset to the blackhole, like a spring, and is refreshed
			// each frame.
			constantForce.force = forceCoefficient * (owner.blackhole.localPosition - owner.transform.localPosition).MergeZ(0.0f);
		}

		protected override void UpdateImpl(float deltaTime, float elapsedTime)
		{
			SetForce();

			var distance = (owner.blackhole.localPosition - owner.transform.localPosition).MergeZ(0.0f).magnitude;

			// Scale follows distance over screen height, capped at 2. For example, a distance of
			// 540 with Screen.height 1080 gives half the starting scale.
			var size = Mathf.Min(distance / Screen.height, 2.0f);

			owner.transform.localScale = defaultScale * size;

			if (distance < 50.0f || distance > 20000.0f)
				Disappear();
		}
		
		protected override void OnTriggerEnterImpl(Collider other){}
	}

	public class PowderStateBlinking : PowderState
	{
		public override void Initialize()
		{
		}

		protected override void UpdateImpl(float deltaTime, float elapsedTime)
		{
		}

		protected override void OnTriggerEnterImpl(Collider other)
		{
		}
	}

	public class PowderStateFleeting : PowderState
	{
		public override void Initialize()
		{
		}

		protected override void UpdateImpl(float deltaTime, float elapsedTime)
		{
		}

		protected override void OnTriggerEnterImpl(Collider other)
		{
		}
	}
}
