/*
 * Works as an outboard motor that snaps onto a raft and drives it. Placement raycasts from the
 * screen centre for a raft's foundation snapping point, and Place joins the engine to that raft's
 * rigidbody with a FixedJoint. Interact toggles the StartEngine and EndEngine coroutines. While
 * running, Motor drains fuel (stored as DurabilityPoints) each frame and FixedUpdate turns
 * throttle and steering input into force and torque on the raft. A fuel can refuels it while the
 * use key is held. The raft link is saved by reference id and restored through a deferred lookup.
 */
using System.Collections;
using Prinelix.Serialization.Json;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ConstructionObject_BOATENGINE : ConstructionObject
{
	public Transform Propeller
	{
		get
		{
			return this._propeller;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		this._fixedJoint = base.GetComponent<FixedJoint>();
	}

	protected override void Start()
	{
		base.Start();
		this._audio = base.GetComponent<AudioSource>();
		// While loading, Load has already refreshed the gauge.
		if (SaveManager.IsLoading)
		{
			return;
		}
		this.UpdateFuelGuage();
		if (this.IsPlacing)
		{
			base.SetMaterial(this.PlacingMaterial);
		}
	}

	public override void Select()
	{
		base.Select();
		this.UpdateFuelGuage();
	}

	public override void Placing()
	{
		base.Placing();
		// Starts false each frame; only a valid raft hit below turns it back on.
		this.CanPlace = false;
		Ray ray = Cameras.Main.ScreenPointToRay(new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2), 0f));
		RaycastHit raycastHit;
		// Casts from the screen centre, up to the player's reach, against the construction-trigger
		// layer only.
		if (Physics.Raycast(ray, out raycastHit, this.playerCrafting.InteractingDistance, 1 << Layers.CONSTRUCTION_TRIGGER))
		{
			Transform snappingPoint = raycastHit.collider.GetComponent<Transform>();
			if (snappingPoint.CompareTag("FoundationSnapping"))
			{
				Transform parent = snappingPoint.parent;
				if (parent)
				{
					ConstructionObject_RAFT raft = parent.GetComponent<ConstructionObject_RAFT>();
					if (raft)
					{
						base.transform.position = snappingPoint.position;
						// Turns the engine to face the raft's centre, so forward points across the
						// raft from the snapping point.
						base.transform.forward = (raft.transform.position - base.transform.position).normalized;
						this.CanPlace = true;
						this._raft = raft;
					}
				}
			}
		}
		// Any current collision vetoes a snap found above.
		if (this._colliding)
		{
			this.CanPlace = false;
		}
		this.playerCrafting.SetHighlightColor((!this.CanPlace) ? Color.red : this.playerCrafting.BuildingHighlightColor);
	}

	public override void Place()
	{
		this.rigidbody.position += Vector3.zero;
		// Relies on _raft having been set by the last successful Placing call.
		this._fixedJoint.connectedBody = this._raft.rigidbody;
		this.IsInteractive = true;
	}

	public override void DisablePhysics()
	{
		base.DisablePhysics();
		// Keeps the collider on and solid, not a trigger, so OnCollisionEnter/Exit can still flip
		// _colliding during placement.
		base.gameObject.layer = Layers.IGNORE_TERRAIN;
		base.GetComponent<Collider>().enabled = true;
		base.GetComponent<Collider>().isTrigger = false;
	}

	private void OnCollisionEnter(Collision collided)
	{
		this._colliding = true;
	}

	private void OnCollisionExit(Collision collided)
	{
		this._colliding = false;
	}

	protected override void Interact()
	{
		// With an empty tank the engine can only be switched off, never started.
		if (base.DurabilityPoints <= 0f)
		{
			if (this._inUse)
			{
				base.StartCoroutine(this.EndEngine());
			}
			return;
		}
		IEnumerator value;
		if (this._inUse)
		{
			value = this.EndEngine();
		}
		else
		{
			value = this.StartEngine();
		}
		base.StartCoroutine(value);
	}

	protected override void InteractWithObject(InteractiveObject io)
	{
		this.audioManager.PlayComboAudio(this.Type, io.Type, true);
		InteractiveObject_FUELCAN fuelCan = io as InteractiveObject_FUELCAN;
		if (fuelCan)
		{
			// Started by name with the can as its argument.
			base.StartCoroutine("Refuel", fuelCan);
		}
		else
		{
			this.Interact();
		}
	}

	private IEnumerator Refuel(InteractiveObject_FUELCAN cannister = null)
	{
		if (!cannister)
		{
			yield break;
		}
		if (cannister.DurabilityPoints > 0f)
		{
			cannister.particles.Play(true);
		}
		float fuelPerSec = cannister.fuelPerSecond;
		// Moves fuelPerSecond from can to engine once per frame, not once per second, for as long
		// as the key is held and the can has fuel.
		while (CInput.GetKey("UseItem") && cannister.DurabilityPoints > 0f)
		{
			base.DurabilityPoints += fuelPerSec;
			cannister.DurabilityPoints -= fuelPerSec;
			yield return null;
		}
		cannister.particles.Stop(true);
		yield break;
	}

	private IEnumerator StartEngine()
	{
		// Starts only when the player is standing on the raft this engine is joined to.
		if (this.playerMovement.activePlatform != this._raft.transform)
		{
			yield break;
		}
		this._inUse = true;
		// IsBusy is a counter; EndEngine decrements it, so each start must be paired with one
		// stop.
		this.playerMovement.IsBusy++;
		this.playerMovement.boatControl = true;
		this.audioManager.PlaySound(this.engineStart, 1f, true);
		// Motor, the wake and the loop sound begin only after this 1.2 second delay.
		yield return new WaitForSeconds(1.2f);
		base.StartCoroutine(this.Motor());
		this._boatWake.Clear(true);
		this._boatWake.Play(true);
		this._audio.Play();
		this._audio.loop = true;
		yield break;
	}

	private IEnumerator EndEngine()
	{
		this._inUse = false;
		this.playerMovement.IsBusy--;
		this.playerMovement.boatControl = false;
		this._audio.Stop();
		this._audio.loop = false;
		yield return new WaitForSeconds(0.25f);
		this._boatWake.Stop(true);
		this.audioManager.PlaySound(this.engineOff, 1f, true);
		yield break;
	}

	private IEnumerator Motor()
	{
		while (this._inUse)
		{
			// Shuts down when the player leaves the raft, fuel runs out, or the propeller rises
			// above y = 0 (out of the water).
			if (this.playerMovement.activePlatform != this._raft.transform || base.DurabilityPoints <= 0f || this._propeller.position.y > 0f)
			{
				base.StartCoroutine(this.EndEngine());
			}
			// Burns 0.25 fuel per second; the propeller turns 5 degrees per frame.
			base.DurabilityPoints -= 0.25f * Time.deltaTime;
			this._propeller.RotateAroundLocal(Vector3.forward, 5f);
			this.UpdateFuelGuage();
			yield return null;
		}
		yield break;
	}

	private void UpdateFuelGuage()
	{
		// Gauge height is the fuel fraction clamped to 0..1, e.g. 30 of 120 points gives a scale
		// of 0.25.
		this._fuelGage.localScale = new Vector3(1f, Mathf.Clamp01(1f * (base.DurabilityPoints / base.OriginalDurabilityPoints)), 1f);
	}

	public void FixedUpdate()
	{
		if (SaveManager.IsLoading)
		{
			return;
		}
		if (this.IsPlacing || !this._inUse || !this._raft)
		{
			return;
		}
		float throttle = CInput.GetAxis("Vertical");
		float steering = CInput.GetAxis("Horizontal");
		// Thrust and torque apply only while the propeller is below y = 0.
		if (this._propeller.position.y < 0f)
		{
			float turnAngle = steering * this._propellerTurningAngle * Mathf.Deg2Rad;
			// With steering 1 the angle is only 0.5 degrees in radians, so thrust stays almost
			// straight ahead with a slight pull along the raft's right axis.
			Vector3 thrustDirection = base.transform.forward * Mathf.Cos(turnAngle) - this._raft.transform.right * Mathf.Sin(turnAngle);
			// The engine model's visible yaw is mostly the -30 degrees per full steering input;
			// the radian term adds a fraction of a degree.
			float engineYaw = (-60f * steering / 2f + turnAngle) % 360f;
			this._engineModel.transform.localEulerAngles = new Vector3(0f, engineYaw, 0f);
			this._raft.rigidbody.AddForce(thrustDirection * this._engineForce * throttle);
			float forwardSpeed = Vector3.Dot(this._raft.rigidbody.velocity, base.transform.forward);
			// Turning torque grows with the raft's forward speed, so a stationary raft does not
			// turn.
			this._raft.rigidbody.AddTorque(base.transform.up * forwardSpeed * this._rudder * steering);
		}
		if (this._audio)
		{
			// Volume runs from 0.3 at idle to 1.3 at full throttle; pitch eases toward the
			// throttle at 0.4 per second and maps to 0.3..1.1.
			this._audio.volume = 0.3f + Mathf.Abs(throttle);
			this._rpmPitch = Mathf.Lerp(this._rpmPitch, Mathf.Abs(throttle), Time.deltaTime * 0.4f);
			this._audio.pitch = 0.3f + 0.8f * this._rpmPitch;
		}
	}

	public override JObject Save()
	{
		JObject jobject = base.Save();
		if (this._raft)
		{
			jobject.AddField("raft", JSerializer.Serialize(this._raft.ReferenceId));
		}
		return jobject;
	}

	public override void Load(JObject data)
	{
		base.Load(data);
		JObject field = data.GetField("raft");
		if (field)
		{
			string raftData = field.GetValue<string>();
			// The raft is looked up by id in a deferred callback; when it is found, the engine is
			// turned to face it again and rejoined to its rigidbody.
			SaveManager.DeferredReferenceSetting.Add(delegate()
			{
				ConstructionObject_RAFT constructionObject_RAFT = SavingUtilities.FindObjectByReferenceIdOfType<ConstructionObject_RAFT>(raftData);
				if (constructionObject_RAFT)
				{
					this._raft = constructionObject_RAFT;
					base.transform.forward = (this._raft.transform.position - base.transform.position).normalized;
					this._fixedJoint.connectedBody = this._raft.rigidbody;
				}
				else
				{
					Debug.LogError("ConstructionObject_BOATENGINE::Load:: Error finding raft.");
				}
			});
		}
		this.UpdateFuelGuage();
	}

	[SerializeField]
	private AudioClip engineStart;

	[SerializeField]
	private AudioClip engineOff;

	[SerializeField]
	private AudioClip engineFail;

	[SerializeField]
	private Transform _engineModel;

	[SerializeField]
	private ParticleSystem _boatWake;

	[SerializeField]
	private Transform _fuelGage;

	[SerializeField]
	private Transform _propeller;

	/// <summary>
	/// Fetched in Start.
	/// </summary>
	private AudioSource _audio;

	/// <summary>
	/// Set when a snap succeeds in Placing or when Load resolves the saved reference; FixedUpdate
	/// does nothing while it is empty.
	/// </summary>
	[SerializeField]
	private InteractiveObject _raft;

	private float _engineForce = 30f;

	private float _rudder = 1f;

	private float _propellerTurningAngle = 0.5f;

	private FixedJoint _fixedJoint;

	/// <summary>
	/// A single flag, so the most recent enter or exit decides it even when several colliders
	/// touch.
	/// </summary>
	private bool _colliding;

	/// <summary>
	/// True from StartEngine until EndEngine; it keeps the Motor loop alive and gates input in
	/// FixedUpdate.
	/// </summary>
	private bool _inUse;

	private float _rpmPitch;
}
