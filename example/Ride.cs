// The start: does Unity's part. It lays out the scene that the scripts expect, then plays the lines
// typed on standard input, printing the state after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Ride {

	/// <summary>
	/// Builds the scene once, then plays each input line until standard input ends, so every line
	/// sees the state left by the lines before it.
	/// </summary>
	public static void Main(){
		Build();
		string line;
		while ((line = Console.ReadLine()) != null)
			Console.WriteLine(Play(line));
	}

	public static void Build(){
		// Reset comes first: it clears all objects an earlier Build made, the clock and the held
		// keys, so each test's Build starts from time 0 with one scene.
		PlayerLoop.Reset();
		// MenuGui.Restart reloads by this name, which then shows in the printed LoadLevel line.
		Application.loadedLevelName = "Level1";

		Transform camera = Add<Camera>("PlayerCamera", null).transform;
		camera.gameObject.AddComponent<CameraController>();
		Add<ParticleSystem>("backflip particle", camera);
		Add<ParticleSystem>("frontflip particle", camera);

		MenuGui gui = Add<MenuGui>("GUI", null);
		gui.crashedMenu = new GameObject("CrashedMenu");
		gui.crashedMenu.SetActive(false);
		Add<MoreGamesButton>("MoreGamesButton", null);

		// The fields that the motorcycle's Inspector is given.
		Motorcycle_Controller bike = Add<Motorcycle_Controller>("Motorcycle", null);
		Transform parts = bike.transform;
		bike.body = Part("Body", parts, 0);
		bike.frontFork = Part("FrontFork", parts, 0.8f);
		bike.frontWheel = Part("FrontWheel", parts, 1);
		bike.rearFork = Part("RearFork", parts, -0.6f);
		bike.rearWheel = Part("RearWheel", parts, -1);
		bike.rider = Part("Rider", parts, 0, true);
		bike.spine = Part("Spine", bike.rider.transform, 0, true);
		bike._Anchors = new[] { Joint<ConfigurableJoint>("HandL", bike.spine), Joint<ConfigurableJoint>("HandR", bike.spine) };
		bike._Calves = new[] { Joint<CharacterJoint>("CalfL", bike.rider), Joint<CharacterJoint>("CalfR", bike.rider) };
		foreach (ConfigurableJoint anchor in bike._Anchors)
			anchor.connectedBody = bike.body;
		bike.exhaustParticle = Add<ParticleSystem>("Exhaust", parts);
		bike._IdleAudio = Add<AudioSource>("IdleAudio", parts);
		bike._ThrottleAudio = Add<AudioSource>("ThrottleAudio", parts);
	}

	/// <summary>
	/// The parent is set before AddComponent, which calls Awake at once, so Awake already sees the
	/// object's place in the hierarchy.
	/// </summary>
	static T Add<T>(string name, Transform parent) where T : Component, new(){
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent;
		return obj.AddComponent<T>();
	}

	// A Rigidbody with a Collider, x ahead of its parent; kinematic for the rider and its ragdoll parts.
	static Rigidbody Part(string name, Transform parent, float x, bool kinematic = false){
		Rigidbody part = Add<Rigidbody>(name, parent);
		part.gameObject.AddComponent<Collider>();
		part.transform.localPosition = new Vector3(x, 0, 0);
		part.isKinematic = kinematic;
		return part;
	}

	static T Joint<T>(string name, Rigidbody parent) where T : Component, new() => Part(name, parent.transform, 0, true).gameObject.AddComponent<T>();

	/// <summary>Plays one line: keys held for some frames, or a field or message for a scene object.</summary>
	public static string Play(string line){
		// An empty line gives no words: no object is looked up, and Hold runs one frame with no
		// keys.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A single word is never taken as an object name, so "Space" always goes to Hold. A first
		// word naming no active object also falls through to Hold, which reports it.
		GameObject obj = words.Length > 1 ? GameObject.Find(words[0]) : null;
		if (obj)
			Set(obj, words[1], words.Length > 2 ? words[2] : null);
		else
			Hold(words);
		return State();
	}

	static void Hold(string[] words){
		int frames = 1;
		List<KeyCode> keys = new List<KeyCode>();
		foreach (string word in words){
			// Words may come in any order and the last number wins: "5 UpArrow" holds UpArrow for
			// 5 frames, and "10" runs 10 frames with nothing held.
			if (int.TryParse(word, out int number))
				frames = number;
			else if (Enum.TryParse(word, out KeyCode key))
				keys.Add(key);
			else {
				Console.Error.WriteLine("No number, key or object: " + word);
				return;
			}
		}
		// The same key set is passed each frame, so GetKeyDown is true only in the first frame,
		// and not even then if the line before ended with that key held.
		for (int i = 0; i < frames; i++)
			PlayerLoop.Frame(keys);
	}

	// As the Inspector or another script sets a public field; else the member is sent as a message.
	static void Set(GameObject obj, string member, string value){
		// The first script on the object with a public field of that name takes the value; later
		// scripts are not tried.
		foreach (MonoBehaviour script in obj.GetComponents<MonoBehaviour>()){
			var field = script.GetType().GetField(member);
			if (field != null){
				// Enum fields are parsed by name or number, other fields by Convert with the
				// invariant culture: "true" gives a bool, and "2.5" gives a float whatever the
				// local decimal mark.
				field.SetValue(script, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
				return;
			}
		}
		// With no such field, the value is parsed as a float if present: "Motorcycle Boost 2"
		// sends Boost with 2f, and "Motorcycle Crashed" sends Crashed with null.
		obj.SendMessage(member, value == null ? null : float.Parse(value, CultureInfo.InvariantCulture));
	}

	static string State(){
		Motorcycle_Controller bike = Motorcycle_Controller.Instance;
		MenuGui gui = GameObject.Find("GUI").GetComponent<MenuGui>();
		// Spin is shown to three places and max, exhaust, calf and hand to whole numbers. Only the
		// first calf and the first hand are shown.
		return string.Format(CultureInfo.InvariantCulture,
			"t={0:0.00} inAir={1} crashed={2} front={3:0.0} rear={4:0.0} max={5:0} spin={6:0.000} lift={7:0.0} rider={8:0.0} pitch={9:0.00} throttle={10:0.0} idle={11:0.0} exhaust={12:0} calf={13:0} hand={14:0} camera={15:0.0} menu={16} ground={17}",
			Time.time, bike.inAir, bike.crashed, bike.frontWheel.angularVelocity.z, bike.rearWheel.angularVelocity.z,
			bike.rearWheel.maxAngularVelocity, bike.body.angularVelocity.z, bike.body.velocity.y, bike.rider.velocity.y,
			bike._ThrottleAudio.pitch, bike._ThrottleAudio.volume, bike._IdleAudio.volume, bike.exhaustParticle.emissionRate,
			bike._Calves[0].swing2Limit.limit, bike._Anchors[0].transform.localRotation.eulerAngles.z,
			Camera.main.transform.position.y, gui.crashedMenu.activeSelf, gui.onGround);
	}
}
