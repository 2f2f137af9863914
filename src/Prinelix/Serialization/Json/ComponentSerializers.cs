/*
 * Turns a Transform, Rigidbody or collider into a JObject of named fields and writes those fields
 * back onto an existing component of the same type. Each Serialize casts the component, builds a
 * new JObject and adds one field per property through JSerializer.Serialize. Deserialize reads the
 * same field names back, so any field added or renamed on one side must be matched on the other.
 * The shaped collider serializers call the ColliderSerializer base first, so the shared enabled
 * and isTrigger fields are saved and restored before the shape fields. Passing the wrong component
 * type makes the cast throw InvalidCastException.
 */
using UnityEngine;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// World position and rotation with the local scale, so an object comes back in the same place
	/// whatever it has been parented to before loading.
	/// </summary>
	public class TransformSerializer : IComponentSerializer
	{
		public JObject Serialize(Component component)
		{
			Transform transform = (Transform)component;
			JObject data = new JObject();
			// Position and rotation are taken in world space, while scale is the local one,
			// because Transform exposes no settable world scale.
			data.AddField("position", JSerializer.Serialize(transform.position));
			data.AddField("rotation", JSerializer.Serialize(transform.rotation));
			data.AddField("localScale", JSerializer.Serialize(transform.localScale));
			return data;
		}

		public void Deserialize(JObject data, Component instance)
		{
			Transform transform = (Transform)instance;
			// Setting world position and rotation lets Unity work out the local values under
			// whatever parent the object has at load time; localScale is applied as saved,
			// relative to that parent.
			transform.position = JSerializer.Deserialize<Vector3>(data.GetField("position"));
			transform.rotation = JSerializer.Deserialize<Quaternion>(data.GetField("rotation"));
			transform.localScale = JSerializer.Deserialize<Vector3>(data.GetField("localScale"));
		}
	}

	public class RigidbodySerializer : IComponentSerializer
	{
		public JObject Serialize(Component component)
		{
			// Only these seven properties are kept; any other Rigidbody setting stays as the
			// instance already had it.
			Rigidbody rigidbody = (Rigidbody)component;
			JObject data = new JObject();
			data.AddField("mass", JSerializer.Serialize(rigidbody.mass));
			data.AddField("drag", JSerializer.Serialize(rigidbody.drag));
			data.AddField("angularDrag", JSerializer.Serialize(rigidbody.angularDrag));
			data.AddField("useGravity", JSerializer.Serialize(rigidbody.useGravity));
			data.AddField("isKinematic", JSerializer.Serialize(rigidbody.isKinematic));
			// Velocities are saved so a body that was moving or spinning carries on with the same
			// motion after loading.
			data.AddField("velocity", JSerializer.Serialize(rigidbody.velocity));
			data.AddField("angularVelocity", JSerializer.Serialize(rigidbody.angularVelocity));
			return data;
		}

		public void Deserialize(JObject data, Component instance)
		{
			Rigidbody rigidbody = (Rigidbody)instance;
			// Scalars are read with GetValue<T> directly, while the vector fields go through
			// JSerializer.Deserialize.
			rigidbody.mass = data.GetField("mass").GetValue<float>();
			rigidbody.drag = data.GetField("drag").GetValue<float>();
			rigidbody.angularDrag = data.GetField("angularDrag").GetValue<float>();
			rigidbody.useGravity = data.GetField("useGravity").GetValue<bool>();
			rigidbody.isKinematic = data.GetField("isKinematic").GetValue<bool>();
			// Mass, drag and the kinematic flag are restored before the velocities, so the body
			// already has its saved settings when its motion is written.
			rigidbody.velocity = JSerializer.Deserialize<Vector3>(data.GetField("velocity"));
			rigidbody.angularVelocity = JSerializer.Deserialize<Vector3>(data.GetField("angularVelocity"));
		}
	}

	/// <summary>
	/// What every collider has; the shaped colliders add their own fields.
	/// </summary>
	public class ColliderSerializer : IComponentSerializer
	{
		public virtual JObject Serialize(Component component)
		{
			Collider collider = (Collider)component;
			JObject data = new JObject();
			data.AddField("enabled", JSerializer.Serialize(collider.enabled));
			data.AddField("isTrigger", JSerializer.Serialize(collider.isTrigger));
			return data;
		}

		public virtual void Deserialize(JObject data, Component instance)
		{
			Collider collider = (Collider)instance;
			// Base class for the shaped serializers, which can pass any collider type because this
			// only casts to Collider.
			collider.enabled = data.GetField("enabled").GetValue<bool>();
			collider.isTrigger = data.GetField("isTrigger").GetValue<bool>();
		}
	}

	public class BoxColliderSerializer : ColliderSerializer
	{
		public override JObject Serialize(Component component)
		{
			BoxCollider collider = (BoxCollider)component;
			// The base builds the JObject, so the shape fields land in the same object as enabled
			// and isTrigger.
			JObject data = base.Serialize(component);
			data.AddField("center", JSerializer.Serialize(collider.center));
			data.AddField("size", JSerializer.Serialize(collider.size));
			return data;
		}

		public override void Deserialize(JObject data, Component instance)
		{
			// Shared fields first, then the cast to BoxCollider for the shape fields.
			base.Deserialize(data, instance);
			BoxCollider collider = (BoxCollider)instance;
			collider.center = JSerializer.Deserialize<Vector3>(data.GetField("center"));
			collider.size = JSerializer.Deserialize<Vector3>(data.GetField("size"));
		}
	}

	public class SphereColliderSerializer : ColliderSerializer
	{
		public override JObject Serialize(Component component)
		{
			SphereCollider collider = (SphereCollider)component;
			JObject data = base.Serialize(component);
			data.AddField("center", JSerializer.Serialize(collider.center));
			data.AddField("radius", JSerializer.Serialize(collider.radius));
			return data;
		}

		public override void Deserialize(JObject data, Component instance)
		{
			base.Deserialize(data, instance);
			SphereCollider collider = (SphereCollider)instance;
			collider.center = JSerializer.Deserialize<Vector3>(data.GetField("center"));
			// Radius is a single float, so it reads straight off the field, unlike the
			// three-component center.
			collider.radius = data.GetField("radius").GetValue<float>();
		}
	}

	public class CapsuleColliderSerializer : ColliderSerializer
	{
		public override JObject Serialize(Component component)
		{
			CapsuleCollider collider = (CapsuleCollider)component;
			JObject data = base.Serialize(component);
			data.AddField("center", JSerializer.Serialize(collider.center));
			data.AddField("radius", JSerializer.Serialize(collider.radius));
			data.AddField("height", JSerializer.Serialize(collider.height));
			// Direction is the capsule's axis as Unity's index: 0 for X, 1 for Y, 2 for Z.
			data.AddField("direction", JSerializer.Serialize(collider.direction));
			return data;
		}

		public override void Deserialize(JObject data, Component instance)
		{
			base.Deserialize(data, instance);
			CapsuleCollider collider = (CapsuleCollider)instance;
			collider.center = JSerializer.Deserialize<Vector3>(data.GetField("center"));
			collider.radius = data.GetField("radius").GetValue<float>();
			collider.height = data.GetField("height").GetValue<float>();
			// Read back as int to match the saved axis index.
			collider.direction = data.GetField("direction").GetValue<int>();
		}
	}
}
