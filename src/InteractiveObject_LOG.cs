/*
 * Links tree logs into a chain. Each log knows its neighbour above and below and holds a
 * FixedJoint to the rigidbody of the log above. Turning player collisions on or off also reaches
 * both neighbours' colliders. Destroying a linked log breaks one link instead of removing it, and
 * a log left with no links becomes a plain log again. Save stores neighbours by ReferenceId, and
 * Load resolves them through deferred callbacks that also rebuild the joint to the above log.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

// ReSharper disable once CheckNamespace

/// <summary>
/// Adapter class for derived interactive log functionality.
/// </summary>
public class InteractiveObject_LOG : InteractiveObject
{
	private FixedJoint _fixedJoint;
	private InteractiveObject_LOG _connectedAboveLog;
	private InteractiveObject_LOG _connectedBelowLog;

	public FixedJoint FixedJoint
	{
		protected get
		{
			// Reads the component when nothing is cached or the cached joint was destroyed, since
			// a destroyed Unity object tests false.
			if (!_fixedJoint)
			{
				_fixedJoint = GetComponent<FixedJoint>();
			}

			return _fixedJoint;
		}

		set
		{
			_fixedJoint = value;
		}
	}

	public InteractiveObject_LOG ConnectedAboveLog
	{
		set
		{
			_connectedAboveLog = value;
		}
	}

	public InteractiveObject_LOG ConnectedBelowLog
	{
		get
		{
			return _connectedBelowLog;
		}

		set
		{
			_connectedBelowLog = value;
		}
	}

	public override void DisableCollisionsWithPlayer()
	{
		base.DisableCollisionsWithPlayer();

		// Only direct neighbours are affected; logs two or more steps along the chain keep
		// colliding with the player.
		if (_connectedAboveLog)
		{
			for (var i = 0; i < _connectedAboveLog.AllColliders.Length; i++)
			{
				Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], PlayerMovement.Instance.collider, true);
			}
		}

		if (_connectedBelowLog)
		{
			for (var i = 0; i < _connectedBelowLog.AllColliders.Length; i++)
			{
				Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], PlayerMovement.Instance.collider, true);
			}
		}
	}

	public override void EnableCollisionsWithPlayer()
	{
		base.EnableCollisionsWithPlayer();

		if (_connectedAboveLog)
		{
			for (var i = 0; i < _connectedAboveLog.AllColliders.Length; i++)
			{
				Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], PlayerMovement.Instance.collider, false);
			}
		}

		if (_connectedBelowLog)
		{
			for (var i = 0; i < _connectedBelowLog.AllColliders.Length; i++)
			{
				Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], PlayerMovement.Instance.collider, false);
			}
		}
	}

	public override void Damage(float damage)
	{
		// A jointed log spawns chips one unit along its up axis, otherwise at its pivot.
		var pos = FixedJoint ? transform.position + transform.up*1 : transform.position;
		ParticleManager.CreateParticle(ParticleManager.Instance.woodChips, pos);

		base.Damage(damage);
	}

	public override void Destroy()
	{
		if (SplitSound)
		{
			AudioManager.Instance.PlaySound(SplitSound, 1, true);
		}

		if (!_connectedAboveLog && !_connectedBelowLog)
		{
			base.Destroy();
		}
		else
		{
			// Restore health for tree parts, etc.
			HealthPoints = OriginalHealthPoints;
		}

		// Only one link is cut per call. With an above neighbour, this log's joint to it is
		// removed and any below neighbour stays linked; otherwise the below neighbour's joint to
		// this log is removed.
		if (_connectedAboveLog)
		{
			if (_connectedAboveLog.ConnectedBelowLog)
			{
				_connectedAboveLog.ConnectedBelowLog = null;
			}

			if (FixedJoint)
				BravaNia.Destroy(FixedJoint);
			_connectedAboveLog.CheckSeperated();
			_connectedAboveLog = null;
		}
		else if (_connectedBelowLog)
		{
			if (_connectedBelowLog.FixedJoint)
				BravaNia.Destroy(_connectedBelowLog.FixedJoint);
			_connectedBelowLog.ConnectedAboveLog = null;
			_connectedBelowLog.CheckSeperated();
			_connectedBelowLog = null;
		}

		// This log becomes single only if both links are now gone, so a middle log destroyed once
		// keeps its lower link.
		CheckSeperated();
	}

	public void CheckSeperated()
	{
		//Check to see if this log is still separated after being detached from 1 or more logs
		if (!_connectedAboveLog && !_connectedBelowLog)
		{
			BecomeSeperatedLog();
		}
	}

	/// <summary>
	/// Turns this InteractiveObject_LOG into a single log without any log connections
	/// </summary>
	private void BecomeSeperatedLog()
	{
		// Single logs get the generic name and full health.
		DisplayName = "Log";
		HealthPoints = OriginalHealthPoints;
		if (_connectedBelowLog)
		{
			if (_connectedBelowLog._fixedJoint)
				BravaNia.Destroy(_connectedBelowLog.FixedJoint);
			_connectedBelowLog.ConnectedAboveLog = null;
		}
		_connectedAboveLog = null;
		_connectedBelowLog = null;
	}

	public override JObject Save()
	{
		var data = base.Save();

		if (_connectedAboveLog)
		{
			data.AddField("ConnectedAboveLog", JSerializer.Serialize(_connectedAboveLog.ReferenceId));
		}

		if (_connectedBelowLog)
		{
			data.AddField("ConnectedBelowLog", JSerializer.Serialize(_connectedBelowLog.ReferenceId));
		}

		return data;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		var connectedAboveLogData = data.GetField("ConnectedAboveLog");
		if (connectedAboveLogData)
		{
			var aboveLogId = connectedAboveLogData.GetValue<string>();
			// The lookup waits because the referenced log may not be loaded yet. The joint is not
			// saved, so it is rebuilt here from the above link.
			SaveManager.DeferredReferenceSetting.Add(() =>
			{
				var aboveLog = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_LOG>(aboveLogId);
				if (aboveLog)
				{
					_connectedAboveLog = aboveLog;

					_fixedJoint = gameObject.AddComponent<FixedJoint>();
					_fixedJoint.connectedBody = _connectedAboveLog.rigidbody;
				}
				else
				{
					Debug.LogError("InteractiveObject_LOG::Load:: Error finding above log.");
				}
			});
		}

		var connectedBelowLogData = data.GetField("ConnectedBelowLog");
		if (connectedBelowLogData)
		{
			var belowLogId = connectedBelowLogData.GetValue<string>();
			// Only the link is restored here, because the joint between the two logs sits on the
			// below log and is rebuilt by that log's own above-link callback.
			SaveManager.DeferredReferenceSetting.Add(() =>
			{
				var belowLog = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_LOG>(belowLogId);
				if (belowLog)
				{
					_connectedBelowLog = belowLog;
				}
				else
				{
					Debug.LogError("InteractiveObject_LOG::Load:: Error finding below log.");
				}
			});
		}
	}
}
