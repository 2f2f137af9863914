/*
 * Holds the player's input preferences and key bindings, and converts them to and from a JSON
 * object under fixed field names. Save writes all 24 values and Load reads them back by the same
 * names, so renaming a key in only one of the two methods breaks the round trip. Each binding is a
 * plain input name string, and its meaning is left to the input code that receives this object,
 * such as CInputSettings.ReloadInput.
 */
using Prinelix.Serialization.Json;

public class InputSettings : ISaveable
{
	public bool InvertY;
	public bool CrouchToggle = true;
	/// <summary>
	/// Both mouse values default to the midpoint 0.5 and are saved and loaded as floats with no
	/// range check here.
	/// </summary>
	public float MouseSensitivity = 0.5f;
	public float MouseSmoothness = 0.5f;
	/// <summary>
	/// Binding defaults; they are also the values kept when Load skips one of its guarded keys.
	/// </summary>
	public string KEYS_LOOK_LEFT = "Mouse Left";
	public string KEYS_LOOK_RIGHT = "Mouse Right";
	public string KEYS_LOOK_UP = "Mouse Up";
	public string KEYS_LOOK_DOWN = "Mouse Down";
	public string KEYS_FORWARD = "W";
	public string KEYS_BACKWARD = "S";
	public string KEYS_LEFT = "A";
	public string KEYS_RIGHT = "D";
	public string KEYS_JUMP = "Space";
	public string KEYS_SPRINT = "LeftShift";
	public string KEYS_CROUCH = "C";
	public string KEYS_PICKUP = "E";
	public string KEYS_DROP = "Q";
	public string KEYS_USE = "Mouse0";
	public string KEYS_DRAG = "Mouse1";
	public string KEYS_ROTATE = "Mouse2";
	public string KEYS_PAUSE_MENU = "Escape";
	public string KEYS_INVENTORY = "Tab";
	public string KEYS_WATCH = "F";
	public string KEYS_TORCH = "R";

	/// <summary>
	/// Builds a new object on every call. The JSON names differ from the field names
	/// (KEYS_PAUSE_MENU is stored as pause), so Load must use exactly these strings.
	/// </summary>
	public JObject Save()
	{
		var jObject = new JObject();
		jObject.AddField("crouchToggle", JSerializer.Serialize(CrouchToggle));
		jObject.AddField("invertY", JSerializer.Serialize(InvertY));
		jObject.AddField("mouseSmoothness", JSerializer.Serialize(MouseSmoothness));
		jObject.AddField("mouseSensitivity", JSerializer.Serialize(MouseSensitivity));
		jObject.AddField("lookLeft", JSerializer.Serialize(KEYS_LOOK_LEFT));
		jObject.AddField("lookRight", JSerializer.Serialize(KEYS_LOOK_RIGHT));
		jObject.AddField("lookUp", JSerializer.Serialize(KEYS_LOOK_UP));
		jObject.AddField("lookDown", JSerializer.Serialize(KEYS_LOOK_DOWN));
		jObject.AddField("forward", JSerializer.Serialize(KEYS_FORWARD));
		jObject.AddField("backward", JSerializer.Serialize(KEYS_BACKWARD));
		jObject.AddField("left", JSerializer.Serialize(KEYS_LEFT));
		jObject.AddField("right", JSerializer.Serialize(KEYS_RIGHT));
		jObject.AddField("jump", JSerializer.Serialize(KEYS_JUMP));
		jObject.AddField("sprint", JSerializer.Serialize(KEYS_SPRINT));
		jObject.AddField("crouch", JSerializer.Serialize(KEYS_CROUCH));
		jObject.AddField("pickup", JSerializer.Serialize(KEYS_PICKUP));
		jObject.AddField("drop", JSerializer.Serialize(KEYS_DROP));
		jObject.AddField("use", JSerializer.Serialize(KEYS_USE));
		jObject.AddField("drag", JSerializer.Serialize(KEYS_DRAG));
		jObject.AddField("rotate", JSerializer.Serialize(KEYS_ROTATE));
		jObject.AddField("pause", JSerializer.Serialize(KEYS_PAUSE_MENU));
		jObject.AddField("inventory", JSerializer.Serialize(KEYS_INVENTORY));
		jObject.AddField("watch", JSerializer.Serialize(KEYS_WATCH));
		jObject.AddField("torch", JSerializer.Serialize(KEYS_TORCH));
		return jObject;
	}

	public void Load(JObject data)
	{
		// Only crouchToggle, the four look directions and torch are read behind a bool test on the
		// fetched field; when that test fails, the field keeps its current value.
		var field = data.GetField("crouchToggle");
		if ((bool)field)
		{
			CrouchToggle = field.GetValue<bool>();
		}
		// These reads have no guard, so invertY, both mouse values and every key from forward to
		// watch are expected to be present in the data.
		InvertY = data.GetField("invertY").GetValue<bool>();
		MouseSmoothness = data.GetField("mouseSmoothness").GetValue<float>();
		MouseSensitivity = data.GetField("mouseSensitivity").GetValue<float>();
		var field2 = data.GetField("lookLeft");
		if ((bool)field2)
		{
			KEYS_LOOK_LEFT = field2.GetValue<string>();
		}
		var field3 = data.GetField("lookRight");
		if ((bool)field3)
		{
			KEYS_LOOK_RIGHT = field3.GetValue<string>();
		}
		var field4 = data.GetField("lookUp");
		if ((bool)field4)
		{
			KEYS_LOOK_UP = field4.GetValue<string>();
		}
		var field5 = data.GetField("lookDown");
		if ((bool)field5)
		{
			KEYS_LOOK_DOWN = field5.GetValue<string>();
		}
		KEYS_FORWARD = data.GetField("forward").GetValue<string>();
		KEYS_BACKWARD = data.GetField("backward").GetValue<string>();
		KEYS_LEFT = data.GetField("left").GetValue<string>();
		KEYS_RIGHT = data.GetField("right").GetValue<string>();
		KEYS_JUMP = data.GetField("jump").GetValue<string>();
		KEYS_SPRINT = data.GetField("sprint").GetValue<string>();
		KEYS_CROUCH = data.GetField("crouch").GetValue<string>();
		KEYS_PICKUP = data.GetField("pickup").GetValue<string>();
		KEYS_DROP = data.GetField("drop").GetValue<string>();
		KEYS_USE = data.GetField("use").GetValue<string>();
		KEYS_DRAG = data.GetField("drag").GetValue<string>();
		KEYS_ROTATE = data.GetField("rotate").GetValue<string>();
		KEYS_PAUSE_MENU = data.GetField("pause").GetValue<string>();
		KEYS_INVENTORY = data.GetField("inventory").GetValue<string>();
		KEYS_WATCH = data.GetField("watch").GetValue<string>();
		var field6 = data.GetField("torch");
		if ((bool)field6)
		{
			KEYS_TORCH = field6.GetValue<string>();
		}
	}
}
