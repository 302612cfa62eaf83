// Stand-in of the SmoothMoves bone-animation plug-in: BoneAnimation and its animation states' speed.
using System;
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		public AnimationStateSM[] mAnimationStates = new AnimationStateSM[0];
	}

	[Serializable]
	public class AnimationStateSM
	{
		public float speed = 1f;
	}
}
