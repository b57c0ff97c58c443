// Stand-in for SmoothMoves: BoneAnimation, AnimationStateSM, AnimationClipSM (clip data a host gives a BoneAnimation).
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	// A clip: name, length (seconds), loop, and the triggers it fires when the play head passes their time.
	[System.Serializable]
	public class AnimationClipSM
	{
		[System.Serializable] public class UserTrigger { public float time; public string tag; public string boneName; }
		[System.Serializable] public class ColliderTrigger
		{
			public float time; public ColliderTriggerEvent.TRIGGER_TYPE triggerType; public string boneName;
			public Collider otherCollider; public Vector3 otherColliderClosestPointToBone;
		}
		public string name; public float length; public bool loop;
		public List<UserTrigger> userTriggers = new List<UserTrigger>();
		public List<ColliderTrigger> colliderTriggers = new List<ColliderTrigger>();

		public AnimationClipSM AddUserTrigger(float time, string tag, string boneName = null)
		{ userTriggers.Add(new UserTrigger { time = time, tag = tag, boneName = boneName }); return this; }
		public AnimationClipSM AddColliderTrigger(float time, ColliderTriggerEvent.TRIGGER_TYPE type, Collider other, Vector3 closestPoint, string boneName = null)
		{ colliderTriggers.Add(new ColliderTrigger { time = time, triggerType = type, otherCollider = other, otherColliderClosestPointToBone = closestPoint, boneName = boneName }); return this; }
	}

	// The play state of one clip. time is the Unity AnimationState's time of the same name when the object's
	// Animation holds the clip (so animation[name].time and this[name].time are one value).
	public class AnimationStateSM
	{
		internal readonly BoneAnimation owner; internal readonly AnimationClipSM clip;
		internal bool playing; internal int serial; float _time;
		internal AnimationStateSM(BoneAnimation owner, AnimationClipSM clip) { this.owner = owner; this.clip = clip; }
		AnimationState Unity() { Animation a = owner.GetComponent<Animation>(); return a != null ? a[clip.name] : null; }
		public string name { get { return clip.name; } }
		public float length { get { return clip.length; } }
		public float speed { get; set; } = 1f;
		public float time
		{
			get { AnimationState u = Unity(); return u != null ? u.time : _time; }
			set { AnimationState u = Unity(); if (u != null) u.time = value; _time = value; }
		}
	}

	/// <summary>Plays the clips in <c>clips</c> one at a time: Play/CrossFade(name) stop the others and run the
	/// clip from its state's time (0 unless the caller set it) at Time.deltaTime * speed per frame; a negative speed
	/// runs it backwards. Triggers passed in a frame go to the registered delegates. A looping clip wraps and fires
	/// again; any other clip stops (time back to 0) at its end, or at 0 when running backwards.</summary>
	public class BoneAnimation : MonoBehaviour
	{
		public List<AnimationClipSM> clips = new List<AnimationClipSM>();
		public Color meshColor = Color.white;
		public Dictionary<string, Color> boneColors = new Dictionary<string, Color>();
		public Dictionary<string, float> boneColorWeights = new Dictionary<string, float>();
		public Dictionary<Material, Material> swappedMaterials = new Dictionary<Material, Material>();

		// Per-object run-time data; rebuilt if this component is a copy of another (delegates are not copied).
		class Runtime
		{
			public BoneAnimation owner;
			public Dictionary<string, AnimationStateSM> states = new Dictionary<string, AnimationStateSM>();
			public UserTriggerDelegate user; public ColliderTriggerDelegate collider;
		}
		[System.NonSerialized] Runtime _rt;
		Runtime RT
		{
			get
			{
				if (_rt != null && _rt.owner == this) return _rt;
				_rt = new Runtime { owner = this };
				// give this object's Animation its own state for each clip (a copied Animation may share them)
				if (clips.Count > 0) foreach (AnimationClipSM c in clips) AddUnityClip(c);
				return _rt;
			}
		}
		void Awake() { Runtime r = RT; }

		void AddUnityClip(AnimationClipSM c)
		{
			Animation a = GetComponent<Animation>();
			if (a == null) a = gameObject.AddComponent<Animation>();
			a.AddClip(new AnimationClip(c.name, c.length), c.name);
		}

		/// <summary>Adds (or replaces) a clip and the Unity AnimationClip of that name on the object's Animation
		/// (added if missing), so animation.GetClip(name) finds it. Returns the clip to add triggers to.</summary>
		public AnimationClipSM AddClip(string name, float length, bool loop = false)
		{
			clips.RemoveAll(c => c.name == name);
			RT.states.Remove(name);
			AnimationClipSM clip = new AnimationClipSM { name = name, length = length, loop = loop };
			clips.Add(clip);
			AddUnityClip(clip);
			return clip;
		}

		AnimationClipSM FindClip(string name)
		{
			AnimationClipSM c = clips.Find(x => x.name == name);
			if (c == null)
			{   // a clip the object's Animation holds but no clip data names: no triggers, not looping
				Animation a = GetComponent<Animation>();
				AnimationClip u = a != null ? a.GetClip(name) : null;
				if (u != null) { c = new AnimationClipSM { name = name, length = u.length }; clips.Add(c); }
			}
			return c;
		}

		AnimationStateSM State(string name)
		{
			if (name == null) return null;
			AnimationStateSM s;
			if (RT.states.TryGetValue(name, out s) && clips.Contains(s.clip)) return s;
			AnimationClipSM c = FindClip(name);
			if (c == null) return null;
			return RT.states[name] = new AnimationStateSM(this, c);
		}

		public AnimationStateSM this[string animationName] { get { return State(animationName); } }
		public bool AnimationClipExists(string animationName) { return FindClip(animationName) != null; }
		public bool IsPlaying(string animationName) { AnimationStateSM s = State(animationName); return s != null && s.playing; }

		public void Play(string animationName) { Play(animationName, PlayMode.StopAll); }
		public void Play(string animationName, PlayMode mode)
		{
			AnimationStateSM s = State(animationName);
			if (s == null) return;
			foreach (AnimationStateSM o in new List<AnimationStateSM>(RT.states.Values)) if (o != s && o.playing) Halt(o);
			if (!s.playing) { s.playing = true; s.serial++; }
		}
		public void CrossFade(string animationName) { Play(animationName); }

		public void Stop() { foreach (AnimationStateSM s in new List<AnimationStateSM>(RT.states.Values)) Halt(s); }
		public void Stop(string animationName) { AnimationStateSM s = State(animationName); if (s != null) Halt(s); }
		static void Halt(AnimationStateSM s) { s.playing = false; s.serial++; s.time = 0f; }

		public void RegisterUserTriggerDelegate(UserTriggerDelegate d) { RT.user += d; }
		public void RegisterColliderTriggerDelegate(ColliderTriggerDelegate d) { RT.collider += d; }

		public Transform GetBoneTransform(string boneName) { return FindBone(transform, boneName); }
		static Transform FindBone(Transform t, string boneName)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				Transform c = t.GetChild(i);
				if (c.name == boneName) return c;
				Transform f = FindBone(c, boneName);
				if (f != null) return f;
			}
			return null;
		}

		public void SetMeshColor(Color meshColor) { this.meshColor = meshColor; }
		public void SetBoneColor(string boneName, Color color, float blendWeight) { boneColors[boneName] = color; boneColorWeights[boneName] = blendWeight; }
		public void SwapMaterial(Material fromMaterial, Material toMaterial)
		{
			swappedMaterials[fromMaterial] = toMaterial;
			foreach (Renderer r in GetComponentsInChildren<Renderer>()) if (r.material == fromMaterial) r.material = toMaterial;
		}

		void Update()
		{
			foreach (AnimationStateSM s in new List<AnimationStateSM>(RT.states.Values))
				if (s.playing) Advance(s, Time.deltaTime * s.speed);
		}

		void Advance(AnimationStateSM s, float dt)
		{
			int serial = s.serial;
			float len = s.length, from = s.time, to = from + dt;
			bool loop = s.clip.loop && len > 0f;
			if (dt >= 0f)
			{
				if (loop && to >= len)
				{
					if (to >= len * 100f) to = len + to % len;        // very long frames: at most one extra lap
					while (to >= len)
					{
						s.time = len;
						if (!Fire(s, serial, from, len, true)) return;
						from = 0f; to -= len; s.time = 0f;
					}
				}
				else if (!loop && to >= len)
				{
					s.time = len;
					if (Fire(s, serial, from, len, true)) Halt(s);
					return;
				}
				s.time = to;
				Fire(s, serial, from, to, false);
			}
			else
			{
				if (loop && to <= 0f)
				{
					if (to <= -len * 100f) to = -len + to % len;
					while (to < 0f)
					{
						s.time = 0f;
						if (!FireBack(s, serial, 0f, from, true)) return;
						from = len; to += len; s.time = len;
					}
				}
				else if (!loop && to <= 0f)
				{
					s.time = 0f;
					if (FireBack(s, serial, 0f, from, true)) Halt(s);
					return;
				}
				s.time = to;
				FireBack(s, serial, to, from, false);
			}
		}

		// Forward: triggers with a <= time < b (or <= b), earliest first. False once the state was stopped or restarted.
		bool Fire(AnimationStateSM s, int serial, float a, float b, bool withEnd)
		{
			List<(float t, object trig)> due = Due(s.clip, t => t >= a && (withEnd ? t <= b : t < b));
			due.Sort((x, y) => x.t.CompareTo(y.t));
			return Send(s, serial, due);
		}
		// Backward: triggers with a < time <= b (or a <= time), latest first.
		bool FireBack(AnimationStateSM s, int serial, float a, float b, bool withStart)
		{
			List<(float t, object trig)> due = Due(s.clip, t => t <= b && (withStart ? t >= a : t > a));
			due.Sort((x, y) => y.t.CompareTo(x.t));
			return Send(s, serial, due);
		}

		static List<(float, object)> Due(AnimationClipSM c, System.Func<float, bool> inRange)
		{
			List<(float, object)> due = new List<(float, object)>();
			foreach (AnimationClipSM.UserTrigger u in c.userTriggers) if (inRange(u.time)) due.Add((u.time, u));
			foreach (AnimationClipSM.ColliderTrigger k in c.colliderTriggers) if (inRange(k.time)) due.Add((k.time, k));
			return due;
		}

		bool Send(AnimationStateSM s, int serial, List<(float t, object trig)> due)
		{
			foreach ((float t, object trig) in due)
			{
				if (!Alive(s, serial)) return false;
				if (trig is AnimationClipSM.UserTrigger u)
				{
					UserTriggerDelegate d = RT.user;
					if (d != null) d(new UserTriggerEvent { tag = u.tag, boneTransform = Bone(u.boneName) });
				}
				else if (trig is AnimationClipSM.ColliderTrigger k)
				{
					ColliderTriggerDelegate d = RT.collider;
					if (d != null) d(new ColliderTriggerEvent { triggerType = k.triggerType, otherCollider = k.otherCollider, otherColliderClosestPointToBone = k.otherColliderClosestPointToBone });
				}
			}
			return Alive(s, serial);
		}

		bool Alive(AnimationStateSM s, int serial) { return this != null && s.playing && s.serial == serial; }
		Transform Bone(string boneName) { Transform b = string.IsNullOrEmpty(boneName) ? null : GetBoneTransform(boneName); return b != null ? b : transform; }
	}
}
