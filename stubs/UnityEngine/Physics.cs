// A plain stand-in for the Unity engine: transforms, plain rigid bodies (mass 1, unit inertia, no
// gravity, no contacts), joints, layers, particles, audio and the camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation;
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position {
			// Parent rotation is ignored here; Unity turns the local position by the parent's
			// rotation and scale.
			get => parent ? parent.position + localPosition : localPosition;
			set => localPosition = parent ? value - parent.position : value;
		}

		public Quaternion rotation => parent ? Quaternion.Euler(0, 0, parent.rotation.eulerAngles.z + localRotation.eulerAngles.z) : localRotation;

		public Vector3 up {
			get {
				float angle = rotation.eulerAngles.z * MathF.PI / 180;
				return new Vector3(-MathF.Sin(angle), MathF.Cos(angle), 0);
			}
		}
	}

	public enum ForceMode { Force, Impulse }
	public enum RigidbodyConstraints { None }
	public enum RigidbodyInterpolation { None, Interpolate }
	public enum CollisionDetectionMode { Discrete, ContinuousDynamic }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float maxAngularVelocity = 7;
		public bool freezeRotation, isKinematic;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		public Vector3 position => transform.position;
		public Quaternion rotation => transform.rotation;

		/// <summary>
		/// Kinematic bodies are pushed here too, unlike Unity, where forces leave them unmoved.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Scaled(force, mode);

		/// <summary>
		/// The position is ignored, so no torque arises, unlike Unity.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			if (!freezeRotation && !isKinematic)
				angularVelocity += Scaled(torque, mode);
			HoldSpin();
		}

		static Vector3 Scaled(Vector3 push, ForceMode mode) => mode == ForceMode.Impulse ? push : push * Time.fixedDeltaTime;

		void HoldSpin() {
			if (angularVelocity.magnitude > maxAngularVelocity)
				angularVelocity = angularVelocity * (maxAngularVelocity / angularVelocity.magnitude);
		}

		internal void Step() {
			HoldSpin();
			if (!isKinematic)
				transform.position += velocity * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component { }

	public class ConfigurableJoint : Component {
		public Rigidbody connectedBody;
	}

	public struct SoftJointLimit {
		public float limit;
	}

	public class CharacterJoint : Component {
		public SoftJointLimit swing2Limit;
	}

	public struct RaycastHit { }

	// Nothing collides in the stand-in, so the collision settings have nothing to change.
	public static class Physics {
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			// Only negative layers throw here; Unity also rejects layers above 31.
			if (layer1 < 0 || layer2 < 0)
				throw new ArgumentException("Layer numbers must be between 0 and 31.");
		}
	}

	public static class LayerMask {
		// The layers of the project's Tags and Layers settings, copied beside the build.
		public static int NameToLayer(string layerName) => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
			.SkipWhile(line => line.Trim() != "layers:").Skip(1).TakeWhile(line => line.StartsWith("  -"))
			.Select(line => line.Substring(3).Trim()).ToList().IndexOf(layerName);
	}

	public class ParticleSystem : Component {
		public float emissionRate;
	}

	public class AudioSource : Component {
		public float volume = 1, pitch = 1;
	}

	public class Camera : Component {
		public float nearClipPlane = 0.3f;
		/// <summary>
		/// The first camera found is taken here; Unity's main is the camera tagged MainCamera.
		/// </summary>
		public static Camera main => GameObject.all.Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera);
	}
}
