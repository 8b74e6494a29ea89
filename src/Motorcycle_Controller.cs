/*
 * Drives a physics motorcycle with a jointed rider by turning input flags into wheel and body
 * forces. When not for mobile, Update fills the public flags accelerate, brake, left, right and
 * leftORright from the axes and keys; otherwise other code must set them. FixedUpdate reads those
 * flags to spin the wheels and tilt the body, and it tracks ground contact, telling the "GUI"
 * object when contact starts or ends. Update also runs the engine audio, the boost countdown and
 * the crouch pose. Crashed turns the rider into free rigidbodies and stops all control.
 */
using UnityEngine;
using System.Collections;

public class Motorcycle_Controller : MonoBehaviour {

	/// <summary>
	/// Set in Awake so Crashed and outside scripts reach the current controller; a later instance
	/// overwrites it.
	/// </summary>
	public static Motorcycle_Controller Instance;
	GameObject menuGui;
	public bool forMobile;
	/// <summary>
	/// Time.time before which Ollie does nothing; each successful Ollie pushes it one second ahead.
	/// </summary>
	float nextOllieTime;
	public bool crash;
	public bool crashed;
	public bool frontGround;
	/// <summary>
	/// frontGround and rearGround are only read here; FixedUpdate derives onGround and inAir from
	/// them.
	/// </summary>
	public bool rearGround;
	public bool onGround;
    public bool inAir;
    public bool is2D;
    
	public bool usingAccelerometer;
	
	public				bool				isControllable = true;
	
	public 				float				speed = 60.0f;
	public 				float				groundedWeightFactor = 20.0f;
	public 				float				inAirRotationSpeed = 10.0f;
	public 				float				wheelieStrength = 15.0f;
	public 				Rigidbody 			body;
	public 				Rigidbody			rider;
	public 				Rigidbody			spine;
	public 				Transform			riderParent;
	
	public 	Rigidbody 	frontFork;
	public 	Rigidbody 	frontWheel;
	public 	Rigidbody 	rearFork;
	public 	Rigidbody 	rearWheel;
	
	private 			float 				smooth = 0.5f;	
	
	public ParticleSystem  backflipParticle;
	public ParticleSystem frontflipParticle;
	public ParticleSystem exhaustParticle;
	
	private				RaycastHit 			hit;
	
	public				AudioSource			_IdleAudio;
	public				AudioSource			_ThrottleAudio;
	private				float				pitch;
	private	Vector3 tempPosition;
	
	private				bool				flip;
	
	public bool accelerate;
    public bool brake;
    public bool left;
    public bool right;
    public bool leftORright;
    public bool crouch;
	
	private float _SpeedBoostTimer = 0.0f;
	
	public 				ConfigurableJoint[] _Anchors;
	private 			Vector3 _OriginalSpineRotation;
	public				CharacterJoint[] _Calves;
	private				float _HandRotationZ;
	private				float _CalfRotation;
	/// <summary>
	/// Multiplier on the wheel spin cap and drive torque; Boost sets it and BoostOver resets it to
	/// 1.
	/// </summary>
	private				float _BoostAmount = 1.0f;
	
	void Awake ()
	{
		Instance = this;
	}
	
	// Use this for initialization
	IEnumerator Start () 
	{
        accelerate = false;
        brake = false;
        left = false;
        right = false;
        leftORright = false;
        crouch = false;
        
        backflipParticle = GameObject.Find("PlayerCamera/backflip particle").GetComponent<ParticleSystem>();
		frontflipParticle = GameObject.Find("PlayerCamera/frontflip particle").GetComponent<ParticleSystem>();
		
		Input.multiTouchEnabled = true;
		
		crash = false;
		crashed =false;
		
		isControllable = true;
		
		tempPosition = rider.transform.localPosition;
		Camera.main.GetComponent<CameraController>().ResetCamera(body.transform);
		
		Physics.IgnoreCollision(frontWheel.GetComponent<Collider>(), body.GetComponent<Collider>());
		Physics.IgnoreCollision(rearWheel.GetComponent<Collider>(), body.GetComponent<Collider>());
		
        // Stops colliders on the Motorcycle layer from hitting each other, so bike parts don't
        // push one another apart.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Motorcycle"), LayerMask.NameToLayer("Motorcycle"), true);

		// Caps wheel spin at speed radians per second; Boost and BoostOver change this cap later.
		frontWheel.maxAngularVelocity = speed;
		rearWheel.maxAngularVelocity = speed;
		
		// Wheels start locked; FixedUpdate frees the rear wheel on accelerate or brake, and
		// UnFreezeWheels frees both.
		frontWheel.freezeRotation = true;
		rearWheel.freezeRotation = true;
		
		_OriginalSpineRotation = spine.transform.localRotation.eulerAngles;

		menuGui = GameObject.Find("GUI");
		
		_HandRotationZ = 20;
		_CalfRotation = 0;
		yield return new WaitForSeconds(1.0f);
	}
	
	void OnDisable()
	{
	}

#region touch drag events

	void OnDragFinished()
	{
	}
	
	void OnChange()
	{
	}

#endregion //

	// Update is called once per frame
	void Update () 
    {
        
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			menuGui.SendMessage("LoadLevelSelect");
		}
		if (isControllable)
		{
			if (Input.GetKeyDown(KeyCode.R))
			{
				menuGui.SendMessage("Restart");
			}
			if (!forMobile)
			{
                // Raw axis values are -1, 0 or 1, so any key press on the horizontal axis sets
                // exactly one of left or right, plus leftORright.
                if (Input.GetAxisRaw("Horizontal") != 0)
                {
                    leftORright = true;
                }
                else
                {
                    leftORright = false;
                }
				if (Input.GetAxisRaw("Horizontal") > 0)
                {
                    right = true;
                }
                else
                {
                    right = false;
                }
                
				if (Input.GetAxisRaw("Horizontal") < 0)
                {
                    left = true;
                }
                else
                {
                    left = false;
                }
                
				if (Input.GetAxisRaw("Vertical") > 0 || Input.GetKey(KeyCode.Joystick1Button2))
                {
                    accelerate = true;
                }
                else
                {
                    accelerate = false;
                }
                
				if (Input.GetAxisRaw("Vertical") < 0 || Input.GetKey(KeyCode.Joystick1Button1))
                {
                    brake = true;
                }
                else
                {
                    brake = false;
                }
                
				if (Input.GetKeyDown(KeyCode.Space))
                {
                    Ollie();
                }
	        }
					
			// flip is set while the body's z angle is between 210 and 220 degrees, then cleared
			// once the angle passes 320 or drops below 30.
			if (body.rotation.eulerAngles.z > 210)
			{
				if (body.rotation.eulerAngles.z < 220)
				{
					flip = true;
				}
			}
			
			if (body.rotation.eulerAngles.z > 320 && flip == true)
			{
				flip = false;
			}
			
			if (body.rotation.eulerAngles.z < 30 && flip == true)
			{
				flip = false;
			}
			
			if (crashed == true)
			{
				_IdleAudio.volume = 0.0f;
				_ThrottleAudio.volume = 0.0f;
			}
			
			// Audio
			else if (accelerate == true)
			{
				// Example: rear spin 60, so sqrMagnitude is 3600; divided by speed 60 gives 60,
				// times a 0.016 frame gives 0.96, plus 1 gives 1.96, clamped to 1.5.
				pitch = rearWheel.angularVelocity.sqrMagnitude / speed;
				pitch *= Time.deltaTime;
				pitch = Mathf.Clamp(pitch+1, 1.0f, 1.5f);
				_IdleAudio.volume =  0.0f;
				_ThrottleAudio.volume = 1.0f;
				_ThrottleAudio.pitch = pitch;
			}
			else
			{
				// Off throttle, pitch falls by 2 per second toward 1, so from 1.5 it settles in a
				// quarter second.
				pitch = Mathf.Clamp(pitch-Time.deltaTime*2.0f, 1.0f, 1.5f);
				_IdleAudio.volume = 0.2f;
				_ThrottleAudio.volume = 0.5f;
				_ThrottleAudio.pitch = pitch;
			}
			
			// Boost counts down here, so the timer only runs while Update runs and the bike is
			// controllable.
			if (_SpeedBoostTimer > 0.0f)
			{
				_SpeedBoostTimer -= Time.deltaTime;
				if (_SpeedBoostTimer <= 0.0f)
				{
					BoostOver();
				}
			}
			
			// Rotate character
			if (crouch)
			{
				 // The calf limit rises by 100 per second until it reaches 50; it can overshoot by
				 // up to one frame's step.
				 if (_CalfRotation < 50) _CalfRotation += Time.deltaTime * 100;
				 // SoftJointLimit is a struct, so it must be copied, changed and assigned back to
				 // the joint.
				 SoftJointLimit calfLimit1 = _Calves[0].swing2Limit;
				calfLimit1.limit = _CalfRotation;
				_Calves[0].swing2Limit = calfLimit1;
				
				SoftJointLimit calfLimit2 = _Calves[1].swing2Limit;
				calfLimit2.limit = _CalfRotation;
				_Calves[1].swing2Limit = calfLimit2;
				
				if (_HandRotationZ < 90) _HandRotationZ += Time.deltaTime*100;
				_Anchors[0].transform.localRotation = Quaternion.Euler(0,0,_HandRotationZ);
				_Anchors[1].transform.localRotation = Quaternion.Euler(0,0,_HandRotationZ);
			}
			else
			{	
				 // On release, calves return toward 0 and hands toward 20 at the same rate.
				 if (_CalfRotation > 0) _CalfRotation -= Time.deltaTime * 100;
				 SoftJointLimit calfLimit1 = _Calves[0].swing2Limit;
				calfLimit1.limit = _CalfRotation;
				_Calves[0].swing2Limit = calfLimit1;
				
				SoftJointLimit calfLimit2 = _Calves[1].swing2Limit;
				calfLimit2.limit = _CalfRotation;
				_Calves[1].swing2Limit = calfLimit2;
				
				if (_HandRotationZ > 20) _HandRotationZ -= Time.deltaTime*100;
				_Anchors[0].transform.localRotation = Quaternion.Euler(0,0,_HandRotationZ);
				_Anchors[1].transform.localRotation = Quaternion.Euler(0,0,_HandRotationZ);
			}
		}
		else
		{
			// Clearing the flags here keeps the exhaust at its low rate after control is lost.
			accelerate = false;
            brake = false;
            left = false;
            right = false;
            leftORright = false;
        }
		
		if (accelerate)
		exhaustParticle.emissionRate = 20;
		else
		exhaustParticle.emissionRate = 1;
        
	}
	
	/// <summary>
	/// Each call restarts the two-second window and replaces the multiplier; with speed 60, an
	/// amount of 1.5 gives a cap of 90.
	/// </summary>
	public void Boost(float amount)
	{
		_SpeedBoostTimer = 2.0f;
		_BoostAmount = amount;
		frontWheel.maxAngularVelocity = speed * _BoostAmount;
		rearWheel.maxAngularVelocity = speed * _BoostAmount;
	}
	
	private void BoostOver()
	{
		_BoostAmount = 1.0f;
		frontWheel.maxAngularVelocity = speed;
		rearWheel.maxAngularVelocity = speed;
	}
	
	/// <summary>
	/// Only the first call acts; it sets crashed further down, so later calls return at once.
	/// </summary>
	void Crashed() 
	{
		if (  crashed == true  ) return;

		if (Instance != null)
		{
			Instance.crash = true;
		}

		// Clearing the camera target stops it following the bike while the rider falls.
		Camera.main.GetComponent<CameraController>().target = null;
		// Enable physics
		
		Rigidbody[] parts = rider.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody part in parts)
		{
			part.isKinematic = false;
			part.constraints = RigidbodyConstraints.None;
			part.interpolation = RigidbodyInterpolation.Interpolate;
			part.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		}
		// Throws the rider at five times the bike's linear and angular velocity.
		rider.velocity = body.velocity * 5;
		rider.angularVelocity = body.angularVelocity * 5;
		
		// Remove Constraints
		body.constraints = RigidbodyConstraints.None;	
		// Disconnecting the hand anchors lets the rider separate from the bike.
		foreach(ConfigurableJoint anchor in _Anchors)
		{
			anchor.connectedBody = null;
		}
		
		// Turns collisions between the Ragdoll and Motorcycle layers back on, so the loose rider
		// can hit the bike.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ragdoll"), LayerMask.NameToLayer("Motorcycle"), false);

		
		// With isControllable false, Update stops reading input and FixedUpdate stops applying
		// forces.
		isControllable = false;
		crashed = true;
		Camera.main.nearClipPlane = 0.1f;
		
		GameObject gui = GameObject.Find("GUI");
		gui.SendMessage("Crashed");

		frontWheel.freezeRotation = true;
		rearWheel.freezeRotation = true;

		// Turn Accelerate Audio Off
		_IdleAudio.volume = 0;
		_ThrottleAudio.volume = 0;
	}
	
	public void UnFreezeWheels()
	{
		frontWheel.freezeRotation = false;
		rearWheel.freezeRotation = false;
	}
	
	void FixedUpdate()
	{
		if (isControllable)
		{
			smooth = Mathf.Clamp(Time.deltaTime * body.velocity.sqrMagnitude, 0.5f , 1);
			if (accelerate)
			{
				// Each physics step adds an impulse about -z while spin is under the cap; speed 60
				// with a 0.02 step gives an impulse of 1.2.
				if (frontWheel.angularVelocity.magnitude < speed*_BoostAmount)
				{
					frontWheel.AddTorque(new Vector3(0, 0, -speed*_BoostAmount*Time.fixedDeltaTime), ForceMode.Impulse);	
				}
				rearWheel.freezeRotation = false;
				if (rearWheel.angularVelocity.magnitude < speed*_BoostAmount)
				{
					rearWheel.AddTorque(new Vector3(0, 0, -speed*_BoostAmount*Time.fixedDeltaTime), ForceMode.Impulse);	
				}
			}
			else if (brake)
			{
				// Braking pushes the opposite way at half strength, and only while spin is under
				// speed/2.
				if (frontWheel.angularVelocity.magnitude < speed/2)
				{
					frontWheel.AddTorque(new Vector3(0, 0, speed*Time.fixedDeltaTime*0.5f), ForceMode.Impulse);	
				}
				rearWheel.freezeRotation = false;
				if (rearWheel.angularVelocity.magnitude < speed/2)
				{
					rearWheel.AddTorque(new Vector3(0, 0, speed*Time.fixedDeltaTime*0.5f), ForceMode.Impulse);	
				}
			}
			// On the ground, leaning left adds torque plus an upward push near the bottom of the
			// front wheel. That push grows with the square of the bike's speed. Leaning right gets
			// no such push.
			if (left)
			{
				if (!inAir)
				{
					body.AddTorque(new Vector3(0, 0, groundedWeightFactor*Time.fixedDeltaTime));
					body.AddForceAtPosition(body.transform.up*wheelieStrength*body.velocity.sqrMagnitude*Time.fixedDeltaTime, new Vector3(frontWheel.position.x, frontWheel.position.y-0.5f, body.transform.position.z));
				}
				else
				{
					body.AddTorque(new Vector3(0, 0, inAirRotationSpeed*Time.fixedDeltaTime));
				}
				
			}
			else if (right)
			{
				if (!inAir)
				{
					body.AddTorque(new Vector3(0, 0, -groundedWeightFactor*Time.fixedDeltaTime));
				}
				else
				{
					body.AddTorque(new Vector3(0, 0, -inAirRotationSpeed*Time.fixedDeltaTime));	
				}
			}
			
			// Messages go out only when ground contact changes, not on every step.
			if (frontGround || rearGround)
			{
				if (onGround == false)
				{
                    onGround = true;
					if (menuGui)
					{
						menuGui.SendMessage("OnGround");
					}
				}
				inAir = false;
			}
			else
			{
				if (onGround == true)
				{
                    onGround = false;
                    if (menuGui)
					{
						menuGui.SendMessage("OffGround");
					}
				}
				inAir = true;
			}
		}
	}
	
	/// <summary>
	/// Applies an upward force of 1000 for one physics step at most once per second; Time.time must
	/// be strictly past the stored time.
	/// </summary>
	public void Ollie()
	{
		if (Time.time > nextOllieTime)
		{
			nextOllieTime = Time.time + 1;
			body.AddForce(  Vector3.up * 1000);
		}
	}
}
