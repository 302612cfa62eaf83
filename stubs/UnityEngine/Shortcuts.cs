// Stand-in of the Unity engine: the Unity 4 component shortcut properties (renderer and camera are in Renderer.cs).
namespace UnityEngine
{
	public partial class Component
	{
		public Collider collider { get { return go.GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }
		public Animation animation { get { return go.GetComponent<Animation>(); } }
		public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return go.GetComponent<ParticleSystem>(); } }
		public ConstantForce constantForce { get { return go.GetComponent<ConstantForce>(); } }
	}

	public sealed partial class GameObject
	{
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
