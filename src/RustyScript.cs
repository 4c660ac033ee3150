/*
 * Drives a two-wheeled physics car through hinge joint motors. Setup turns the inherited upgrade
 * levels into motor presets, wheel friction, springs and damping. Each frame, Update pushes the
 * wheels down with speed, picks axle motors from the go, stop and park flags, tilts the body in
 * the air, and drives the slip and smoke particles.
 */
using UnityEngine;

public sealed class RustyScript : CarScript {
	private Vector2 downForceVector = new Vector2(0, 0);
	public float downForceCoeficient;
	private bool vehicleOnGround;
	private HingeJoint2D rearAxel, frontAxel;
	private SpringJoint2D[] suspension;
	private Rigidbody2D vehicleRigidBody;
	private CircleCollider2D frontWheelCollider, rearWheelCollider;

	public float minMotorSpeed = -1500.0f;
	public float deltaMotorSpeed = -1000.0f;
	public float minMotorTorque = 50;
	public float deltaMotorTorque = 100;
	public float minFrontSuspFreq = 8.0f;
	public float deltaFrontSuspFreq = 4.0f;
	public float minFrontSuspLength = 0.3f;
	public float deltaFrontSuspLength = -0.05f;
	public float minRearSuspFreq = 8.0f;
	public float deltaRearSuspFreq = 4.0f;
	public float minRearSuspLength = 0.3f;
	public float deltaRearSuspLength = -0.05f;
	public float minSuspensionDamping = 1.0f;
	public float deltaSuspensionDamping = 2.0f;
	public float minVehicleAngularDamping = 0.2f;
	public float deltaVehicleAngluarDamping = 1.0f;

	public float minAngularForceInAir = 0.25f;
	public float deltaAngularForceInAir = 1.0f;
	private float angularForceInAir;
	public float minWheelFriction = 0.3f;
	public float maxWheelFriction = 0.9f;

	private ParticleSystem rearParticles;
	private ParticleSystem.EmissionModule rearParticlesEmission;

	private ParticleSystem smokeParticles;
	private ParticleSystem.EmissionModule smokeParticlesEmission;

	/// <summary>
	/// Motor presets copied onto the axles: forward and reverse for each axle, plus two zero-speed
	/// brakes.
	/// </summary>
	private JointMotor2D
		rearEngineForeward, rearEngineReverse,
		frontEngineForeward, frontEngineReverse,
		stopEngine, stopEngineMax;

	public override GameObject player {
		get { return chassis; }
	}

	/// <summary>
	/// Setup is skipped outside play mode, so upgrades applied in the editor leave the joints and
	/// materials alone.
	/// </summary>
	public override void ApplyUpgrades() {
		base.ApplyUpgrades();
		if (Application.isPlaying) {
			Setup();
		}
	}

	public override void Awake()
	{
		base.Awake();
		// The lighter brake takes its torque from the engine level at Awake; Setup leaves it
		// unchanged.
		stopEngine.maxMotorTorque = minMotorTorque + deltaMotorTorque*engineUpdate;
		stopEngine.motorSpeed = 0;
		
		stopEngineMax.maxMotorTorque = 10000.0f;
		stopEngineMax.motorSpeed = 0;

		// Child order decides the roles: the first particle system shows tire slip, and the
		// second, if present, shows exhaust smoke.
		rearParticles = GetComponentsInChildren<ParticleSystem>()[0];
		rearParticlesEmission = rearParticles.emission;

		if (transform.GetComponentsInChildren<ParticleSystem>().Length > 1) {
			smokeParticles = transform.GetComponentsInChildren<ParticleSystem>()[1];
			smokeParticlesEmission = smokeParticles.emission;
		}

		frontAxelObject = transform.Find("axel_front").gameObject;
		rearAxelObject = transform.Find("axel_rear").gameObject;
	}
	// Use this for initialization
	void Start()
	{
		ApplyUpgrades();
	}

	void Setup() {	
		suspension = chassis.GetComponents<SpringJoint2D>();
		frontAxel = frontAxelObject.GetComponent<HingeJoint2D>();
		rearAxel = rearAxelObject.GetComponent<HingeJoint2D>();
		frontWheelCollider = frontWheel.GetComponent<CircleCollider2D>();
		rearWheelCollider = rearWheel.GetComponent<CircleCollider2D>();

		vehicleRigidBody = chassis.GetComponent<Rigidbody2D>();
		
		// Friction runs linearly with the tire level: with the defaults at level 0.5, 0.3 + 0.6 *
		// 0.5 = 0.6.
		float wheelFriction = minWheelFriction + (maxWheelFriction - minWheelFriction)*tiresUpdate;

		// Works on a copy so the shared asset keeps its friction. Both wheels share the copy, and
		// each collider is toggled off and on around the swap.
		PhysicsMaterial2D newMat = Instantiate(frontWheelCollider.sharedMaterial);
		newMat.friction = wheelFriction;
		frontWheelCollider.enabled = false;
		frontWheelCollider.sharedMaterial = newMat;
		frontWheelCollider.enabled = true;

		rearWheelCollider.enabled = false;
		rearWheelCollider.sharedMaterial = newMat;
		rearWheelCollider.enabled = true;
			
		// With the defaults at engine level 1, speed is -2500 and torque 150; the reverse motor
		// negates the speed.
		rearEngineForeward.motorSpeed = minMotorSpeed + deltaMotorSpeed*engineUpdate;
		rearEngineForeward.maxMotorTorque = minMotorTorque + deltaMotorTorque*engineUpdate;
		rearEngineReverse = rearEngineForeward;
		rearEngineReverse.motorSpeed *= -1;
		rearAxel.useMotor = false;

		// Scales front torque by the front-drive level and speed by the rear-to-front radius
		// ratio, so both tire surfaces match: radii 0.5 and 0.4 give a factor of 1.25.
		frontEngineForeward = rearEngineForeward;
		frontEngineForeward.maxMotorTorque *= fwdUpdate;
		frontEngineForeward.motorSpeed *= rearWheelCollider.radius/frontWheelCollider.radius;
		frontEngineReverse = frontEngineForeward;
		frontEngineReverse.motorSpeed *= -1;
		frontAxel.useMotor = false;

		// Chassis spring joint 0 is tuned as the rear spring and joint 1 as the front, so their
		// order matters.
		suspension[0].frequency = minRearSuspFreq + deltaRearSuspFreq*suspensionUpdate;
		suspension[0].distance = minRearSuspLength + deltaRearSuspLength*suspensionUpdate;
		suspension[0].dampingRatio = minSuspensionDamping + deltaSuspensionDamping*suspensionUpdate;

		suspension[1].frequency = minFrontSuspFreq + deltaFrontSuspFreq*suspensionUpdate;
		suspension[1].distance = minFrontSuspLength + deltaFrontSuspLength*suspensionUpdate;
		suspension[1].dampingRatio = suspension[0].dampingRatio;

		vehicleRigidBody.angularDrag = minVehicleAngularDamping + deltaVehicleAngluarDamping*suspensionUpdate;
		angularForceInAir = minAngularForceInAir + deltaAngularForceInAir*suspensionUpdate;
		
	}

	public override void SetParticleColor(Color color)
	{
		rearParticles.startColor = color;
	}

	// Update is called once per frame
	void Update () {

		Vector2 vel = vehicleRigidBody.velocity;
		// Down force grows with horizontal speed in either direction: vel.x of -10 with a
		// coefficient of 2 gives each wheel (0, -20).
		downForceVector.y =  Mathf.Abs(vel.x) * (-downForceCoeficient);
		rearWheelCollider.GetComponent<Rigidbody2D>().AddForce(downForceVector);
		frontWheelCollider.GetComponent<Rigidbody2D>().AddForce(downForceVector);

		// Slip is only checked on layer 10, where TerrainScript moves terrain that was on the
		// default layer.
		if (rearWheelCollider.IsTouchingLayers(1 << 10))
		{
			Vector2 bodyVel = rearWheel.GetComponent<Rigidbody2D>().velocity;
			float bodyVelMag = bodyVel.magnitude;
			// Converts spin in degrees per second to surface speed. 720 deg/s at radius 0.5 gives
			// about 6.28, so against a wheel speed of 4 the excess is 2.28, which sets both the
			// emission rate (times four) and the particle speed.
			float wheelVelMag = Mathf.Abs(rearWheelBody.angularVelocity) * Mathf.Deg2Rad * rearWheelCollider.radius;
			float overSlip = wheelVelMag - bodyVelMag;
			if (overSlip > 0) {
				ParticleSystem.MinMaxCurve emissionRate = rearParticlesEmission.rate;
				float emissionBase = overSlip * 4;
				emissionRate.constantMin = emissionBase;
				emissionRate.constantMax = emissionBase;
				rearParticlesEmission.rate = emissionRate;
				rearParticlesEmission.enabled = true;
				rearParticles.startSpeed = overSlip;
			} else {
				rearParticlesEmission.enabled = false;
			}
		} else {
			rearParticlesEmission.enabled = false;
		}
		
		vehicleOnGround = frontWheelCollider.IsTouchingLayers() || rearWheelCollider.IsTouchingLayers();
		
		bool wheelied = false;

		// With no input, park holds the car with both brakes; without park, both axles roll
		// freely.
		if (!go && !stop)
		{
			if (park)
			{
				frontAxel.motor = stopEngine;
				frontAxel.useMotor = true;
				
				rearAxel.motor = stopEngineMax;
				rearAxel.useMotor = true;
			} else {
				frontAxel.useMotor = false;
				rearAxel.useMotor = false;
			}
		} else {
			park = false;
			frontAxel.useMotor = true;
			rearAxel.useMotor = true;
			if (go)
			{
				frontAxel.motor = frontEngineForeward;	
				rearAxel.motor = rearEngineForeward;
				
				wheelied = true;
				
				if (!vehicleOnGround) {
					vehicleRigidBody.AddTorque(angularForceInAir);
				}	
			}
			
			// With both flags set, this runs after go, so stop's motors replace the forward ones
			// while wheelied stays true.
			if (stop)
			{
				frontAxel.motor = frontEngineReverse;	
				rearAxel.motor = rearEngineReverse;
				
				// Above 1 unit/s of positive x velocity, stop brakes with the zero-speed motors
				// instead of reversing.
				if (vehicleRigidBody.velocity.x > 1) {
					frontAxel.motor = stopEngine;
					rearAxel.motor = stopEngineMax;
				} else {
					wheelied = true;
				}
				
				if (!vehicleOnGround) {
					vehicleRigidBody.AddTorque(-angularForceInAir);
				}
			}
		}

		if (smokeParticles != null) {
			ParticleSystem.MinMaxCurve emissionRate = smokeParticlesEmission.rate;
			float emissionBase;

			// Driving gives denser, shorter-lived smoke: rate 20 with a 0.3 s lifetime, against 10
			// with 0.7 s.
			if (wheelied) {
				smokeParticles.startLifetime = 0.3f;

				emissionBase = 20;
				emissionRate.constantMin = emissionBase;
				emissionRate.constantMax = emissionBase;
			} else {
				smokeParticles.startLifetime = 0.7f;

				emissionBase = 10;
				emissionRate.constantMin = emissionBase;
				emissionRate.constantMax = emissionBase;
			}
			smokeParticlesEmission.rate = emissionRate;
		}
	}
}
