/*
 * Implements a wall piece with a hinged door that swings open and shut. Awake builds the hinge
 * axis from the chosen axis and swing direction. Interact runs LidMovement, which tweens an angle
 * from 0 to _rangeOfMotion and calls RotateLid each step; SetDoorState then flips the open flag.
 * Physics toggles switch the door and frame colliders along with the wall's. The open state is
 * saved and replayed on load.
 */
using System;
using Prinelix.Serialization.Json;
using UnityEngine;

public class ConstructionObject_DOOR : ConstructionObject_WALL
{
	protected override void Awake()
	{
		base.Awake();
		this._doorFrameColliders = this._doorFrameTransform.GetComponents<Collider>();
		// Direction In swings with a negative sign around the hinge axis and Out with a positive
		// one.
		float sign = (this._direction != ConstructionObject_DOOR.Direction.In) ? 1f : -1f;
		switch (this._doorHingeAxis)
		{
		case ConstructionObject_DOOR.DoorHingeAxis.X:
			this._axis = new Vector3(sign, 0f, 0f);
			break;
		case ConstructionObject_DOOR.DoorHingeAxis.Y:
			this._axis = new Vector3(0f, sign, 0f);
			break;
		case ConstructionObject_DOOR.DoorHingeAxis.Z:
			this._axis = new Vector3(0f, 0f, sign);
			break;
		}
	}

	protected override void Interact()
	{
		this.LidMovement();
	}

	private void LidMovement()
	{
		// Input is ignored while a swing tween is still running.
		if (!this._isOpening)
		{
			if (!SaveManager.IsLoading)
			{
				this.audioManager.PlaySound((!this._isOpened) ? this._openSound : this._closeSound, 1f, true);
			}
			float duration = (!this._isOpened) ? this._openingDuration : this._closingDuration;
			LeanTweenType easeType = (!this._isOpened) ? this._openingEaseType : this._closingEaseType;
			this._isOpening = true;
			// While moving, the door leaf is on the interactive-objects layer; SetDoorState puts
			// it back on the wall's layer.
			this._doorTransform.gameObject.layer = Layers.INTERACTIVE_OBJECTS;
			LeanTween.value(base.gameObject, new Action<float>(this.RotateLid), 0f, this._rangeOfMotion, duration).setEase(easeType).setOnComplete(new Action(this.SetDoorState));
		}
	}

	private void RotateLid(float rotation)
	{
		if (this._isOpened)
		{
			// When closing, the same 0..range tween is reversed: with range 120, a tween value of
			// 30 sets 90 degrees.
			this._doorTransform.localRotation = Quaternion.Euler((this._rangeOfMotion - rotation) * this._axis);
		}
		else
		{
			this._doorTransform.localRotation = Quaternion.Euler(rotation * this._axis);
		}
	}

	private void SetDoorState()
	{
		this._isOpened = !this._isOpened;
		this._isOpening = false;
		this._doorTransform.gameObject.layer = base.gameObject.layer;
	}

	public override void Place()
	{
		this.IsInteractive = true;
		// Placement always starts the door closed.
		this._doorTransform.localRotation = Quaternion.identity;
		base.Place();
	}

	public override void EnablePhysics()
	{
		this._doorCollider.enabled = true;
		for (int i = 0; i < this._doorFrameColliders.Length; i++)
		{
			this._doorFrameColliders[i].enabled = true;
		}
		base.EnablePhysics();
	}

	public override void DisablePhysics()
	{
		this._doorCollider.enabled = false;
		for (int i = 0; i < this._doorFrameColliders.Length; i++)
		{
			this._doorFrameColliders[i].enabled = false;
		}
		base.DisablePhysics();
	}

	public override JObject Save()
	{
		JObject jobject = base.Save();
		jobject.AddField("opened", JSerializer.Serialize(this._isOpened));
		return jobject;
	}

	public override void Load(JObject data)
	{
		base.Load(data);
		this._doorTransform.localRotation = Quaternion.identity;
		bool isOpened = data.GetField("opened").GetValue<bool>();
		// A door saved as open is closed, then swung open again by the normal tween; the sound is
		// skipped while loading.
		if (isOpened)
		{
			this.LidMovement();
		}
	}

	[SerializeField]
	private Transform _doorTransform;

	[SerializeField]
	private Collider _doorCollider;

	[SerializeField]
	private Transform _doorFrameTransform;

	[SerializeField]
	private AudioClip _openSound;

	[SerializeField]
	private AudioClip _closeSound;

	private Collider[] _doorFrameColliders;

	private bool _firstOpen;

	private bool _isOpened;

	private bool _isOpening;

	private Vector3 _axis;

	[SerializeField]
	private ConstructionObject_DOOR.DoorHingeAxis _doorHingeAxis = ConstructionObject_DOOR.DoorHingeAxis.Y;

	[SerializeField]
	private ConstructionObject_DOOR.Direction _direction = ConstructionObject_DOOR.Direction.Out;

	[SerializeField]
	private float _rangeOfMotion = 120f;

	[SerializeField]
	private float _openingDuration = 0.4f;

	[SerializeField]
	private float _closingDuration = 1f;

	[SerializeField]
	private LeanTweenType _openingEaseType = LeanTweenType.easeInOutCubic;

	[SerializeField]
	private LeanTweenType _closingEaseType = LeanTweenType.easeOutBounce;

	public enum DoorHingeAxis
	{
		X,
		Y,
		Z
	}

	public enum Direction
	{
		In,
		Out
	}
}
