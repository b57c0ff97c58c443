// Stand-in for SmoothMoves: UserTriggerEvent, ColliderTriggerEvent, UserTriggerDelegate, ColliderTriggerDelegate.
using UnityEngine;

namespace SmoothMoves
{
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);
	public delegate void ColliderTriggerDelegate(ColliderTriggerEvent colliderEvent);

	// Sent when a playing clip passes one of its user triggers.
	public class UserTriggerEvent
	{
		public string tag;
		public Transform boneTransform;   // the trigger's bone, or the BoneAnimation's own transform
	}

	// Sent when a bone's collider touches another collider.
	public class ColliderTriggerEvent
	{
		public enum TRIGGER_TYPE { Enter, OnStay }
		public TRIGGER_TYPE triggerType;
		public Collider otherCollider;
		public Vector3 otherColliderClosestPointToBone;
	}
}
