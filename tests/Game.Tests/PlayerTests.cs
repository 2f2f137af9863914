// Jobs 13-17 of shared/JOBS.md: the player moves, survives, looks at and picks up items, keeps them in his inventory and
// hotbar, drags and throws them. Keys and the mouse as a player gives them; the island's own Updates do the rest.
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using StatusEffect = PlayerStatistics.StatusEffect;

namespace Game.Tests
{
	// The island from the player's side: a seed and a spot, the view turned with the mouse, items from the host's prefabs.
	public static class Survivor
	{
		// Seed 1234 spawns the player on land; seed 7 spawns him under water, off the coast.
		public const int LandSeed = 1234, WaterSeed = 7;
		// Flat land on seed 1234, away from the items the host places around the spawn.
		public static readonly Vector3 ClearSpot = new Vector3(16f, 0f, 2f);

		public static PlayerMovement Player { get { return PlayerMovement.Instance; } }

		// An angle as -180..180 degrees.
		public static float Signed(float degrees) { return ((degrees + 180f) % 360f + 360f) % 360f - 180f; }

		// A new game on seed 1234, the player standing on the clear spot and looking straight ahead (+z). Sea life that
		// the fish system's random spawn left around the spot (a fish can lie there) is taken away, so it can't get in
		// the way of what the tests place.
		public static void OnLand()
		{
			TestGame.Island(LandSeed);
			StandAt(ClearSpot);
			foreach (var animal in Object.FindObjectsOfType<Collider>())
				if ((animal.gameObject.layer == Layers.INTERACTIVE_ANIMALS || animal.gameObject.layer == Layers.INTERACTIVE_ANIMALS_COLLISION) &&
					Vector3.Distance(animal.transform.position, Player.transform.position) < 10f)
					animal.gameObject.SetActive(false);
		}

		public static float Ground(Vector3 at)
		{
			RaycastHit hit;
			Assert.True(Physics.Raycast(new Vector3(at.x, 100f, at.z), Vector3.down, out hit, 300f, 1 << Layers.TERRAIN));
			return hit.point.y;
		}

		// Puts the player on his feet at (x, z) and lets him settle.
		public static void StandAt(Vector3 spot)
		{
			Player.transform.position = new Vector3(spot.x, Ground(spot) + 0.95f, spot.z);
			Player.rigidbody.velocity = Vector3.zero;
			TestGame.Run(0.5f);
		}

		// The ground a distance ahead of the player (+z), and to his right (+x).
		public static Vector3 Ahead(float distance, float right = 0f)
		{
			var at = Player.transform.position + new Vector3(right, 0f, distance);
			return new Vector3(at.x, Ground(at), at.z);
		}

		// Turns the view with the mouse to a heading and pitch (degrees; positive pitch looks down), waiting for the
		// smoothing to settle.
		public static void Turn(float yaw, float pitch)
		{
			var look = MouseLook.Instance;
			float sensitivity = 2.5f + 5f * Options.InputSettings.MouseSensitivity;
			float up = (pitch - look.rotationY) / sensitivity;
			EngineHost.MoveMouse(Signed(yaw - look.rotationX) / sensitivity, Options.InputSettings.InvertY ? up : -up);
			TestGame.Run(1f);
		}

		// Turns the view so the crosshair is on a point.
		public static void LookAt(Vector3 point)
		{
			var d = point - Camera.main.transform.position;
			Turn(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg);
		}

		// A copy of one of the host's item prefabs, dropped a little above a point (it falls and settles).
		public static InteractiveObject Spawn(string prefab, Vector3 position)
		{
			var go = (GameObject)Object.Instantiate(Scenes.ItemPrefab(prefab), position + Vector3.up * 0.3f, Quaternion.identity);
			go.name = prefab;
			return go.GetComponent<InteractiveObject>();
		}

		// A key pressed for one frame.
		public static void Press(KeyCode key)
		{
			EngineHost.Press(key);
			TestGame.Frame();
		}

		public static void Hold(KeyCode key, float seconds)
		{
			EngineHost.Hold(key);
			TestGame.Run(seconds);
			EngineHost.Release(key);
			TestGame.Frame();
		}

		// What the player's own AudioSource (PlayerAudioManager's and PlayerInventory's one-shots) played last.
		public static string LastSound { get { var clip = Player.GetComponent<AudioSource>().lastOneShot; return clip != null ? clip.name : null; } }

		public static bool CameraClipPlaying(string clip) { return CameraMovement.Instance.GetComponent<Animation>()[clip].enabled; }
	}

	public class PlayerTests
	{
		static PlayerInventory Inventory { get { return PlayerInventory.Instance; } }
		static PlayerStatistics Stats { get { return PlayerStatistics.Instance; } }

		static T Field<T>(object target, string field) { return (T)Build.Get(target, field); }

		// ---- Job 13: move ----

		[Fact]
		public void WalksSprintsCrouchesAndJumpsOnTheKeys()
		{
			Survivor.OnLand();
			var player = Survivor.Player;
			var body = player.rigidbody;
			var capsule = (CapsuleCollider)player.collider;
			float start = player.transform.position.z;

			EngineHost.Hold(KeyCode.W);
			TestGame.Run(0.3f);
			Assert.Equal(player.walkSpeed, body.velocity.z, 1);
			EngineHost.Hold(KeyCode.LeftShift);
			TestGame.Run(0.2f);
			Assert.True(player.sprinting);
			Assert.Equal(player.runSpeed, body.velocity.z, 1);
			EngineHost.Release(KeyCode.LeftShift);
			// Crouch is held (the options' crouch toggle is on by default): the capsule shrinks and he creeps.
			EngineHost.Hold(KeyCode.C);
			TestGame.Run(0.5f);
			Assert.True(player.crouched);
			Assert.Equal(1f, capsule.height, 2);
			Assert.Equal(player.crouchSpeed, body.velocity.z, 1);
			EngineHost.Release(KeyCode.C);
			EngineHost.Release(KeyCode.W);
			TestGame.Run(0.5f);
			Assert.False(player.crouched);
			Assert.Equal(1.8f, capsule.height, 2);
			Assert.True(player.transform.position.z > start + 2.5f);

			float ground = player.transform.position.y, top = ground;
			Survivor.Press(KeyCode.Space);
			Assert.Equal("Jump", Survivor.LastSound);
			Assert.True(Survivor.CameraClipPlaying("Jump"));
			for (int i = 0; i < 45; i++) { TestGame.Frame(); top = Mathf.Max(top, player.transform.position.y); }
			// A jump rises 1 (sqrt(2 * 1 * g) upwards) and comes back down.
			Assert.InRange(top - ground, 0.8f, 1.1f);
			Assert.True(player.grounded);
			Assert.Equal(ground, player.transform.position.y, 1);
		}

		[Fact]
		public void FallsHurtOnlyPastFourMetres()
		{
			Survivor.OnLand();
			var player = Survivor.Player;

			player.transform.position += Vector3.up * 3f;
			TestGame.Run(1.5f);
			Assert.True(player.grounded);
			Assert.Equal(1f, Stats.healthPercent, 3);
			Assert.Equal("Land", Survivor.LastSound);

			player.transform.position += Vector3.up * 10f;
			TestGame.Run(2f);
			Assert.True(player.grounded);
			// 200 health of 5000 per metre fallen.
			Assert.InRange(Stats.healthPercent, 0.58f, 0.62f);
			Assert.True(Survivor.CameraClipPlaying("Land_High"));
		}

		[Fact]
		public void SwimsAtTheSurfaceAndDivesWhereHeLooks()
		{
			TestGame.Island(Survivor.WaterSeed);
			var player = Survivor.Player;
			Assert.True(player.inWater);
			Assert.False(player.isFloating);

			// Looking up and swimming forward brings him up; at the surface he floats on the waves.
			Survivor.Turn(0f, -60f);
			Survivor.Hold(KeyCode.W, 1f);
			TestGame.Run(0.3f);
			Assert.True(player.isFloating);
			Assert.InRange(player.transform.position.y, Ocean.Instance.WaterHeight - 0.65f, Ocean.Instance.WaterHeight - 0.35f);

			Survivor.Turn(0f, 0f);
			EngineHost.Hold(KeyCode.W);
			TestGame.Run(0.3f);
			Assert.Equal(player.swimSpeed, player.rigidbody.velocity.z, 1);
			EngineHost.Release(KeyCode.W);

			// Looking down and swimming dives along the view, at the diving speed.
			Survivor.Turn(0f, 45f);
			float surface = player.transform.position.y;
			EngineHost.Hold(KeyCode.W);
			TestGame.Run(0.5f);
			Assert.False(player.isFloating);
			var expected = Camera.main.transform.forward * player.diveSpeed;
			Assert.Equal(expected.y, player.rigidbody.velocity.y, 1);
			Assert.Equal(expected.z, player.rigidbody.velocity.z, 1);
			Assert.True(player.transform.position.y < surface - 0.5f);
			EngineHost.Release(KeyCode.W);
		}

		// Seed 12 sets the wreck module on land, 32 metres south of the start, with its ladder on the side facing him.
		[Fact]
		public void ClimbsTheWreckModulesLadderOntoItsDeck()
		{
			TestGame.Island(12);
			var player = Survivor.Player;
			var ladder = Object.FindObjectOfType<Module>().FortLadder.transform;
			Survivor.StandAt(ladder.position + ladder.parent.right * 0.5f);
			Survivor.LookAt(ladder.position);
			Assert.True(player.onLadder);
			var before = player.transform.position;
			Survivor.Hold(KeyCode.W, 0.5f);
			// Forward climbs: up at 1.5 per second, not ahead.
			Assert.InRange(player.transform.position.y - before.y, 0.6f, 0.9f);
			Assert.Equal(before.x, player.transform.position.x, 1);
			Assert.Equal(before.z, player.transform.position.z, 1);
			// Past its top he goes on ahead and stands on the deck.
			MenuTests.HoldUntil(KeyCode.W, () => !player.onLadder && player.grounded, 5f);
			Assert.InRange(player.transform.position.y - ladder.parent.collider.bounds.max.y, 0.85f, 0.95f);
		}

		[Fact]
		public void MouseLookFollowsTheInputOptions()
		{
			Survivor.OnLand();
			var camera = Camera.main.transform;
			float sensitivity = Options.InputSettings.MouseSensitivity;
			bool invert = Options.InputSettings.InvertY;
			try
			{
				// The defaults (sensitivity 0.5): 5 degrees per unit of mouse, moving it up looks up.
				EngineHost.MoveMouse(2f, 1f);
				TestGame.Run(1f);
				Assert.Equal(10f, camera.eulerAngles.y, 1);
				Assert.Equal(-5f, Survivor.Signed(camera.eulerAngles.x), 1);
				Assert.Equal(10f, Survivor.Player.transform.eulerAngles.y, 1);

				// Full sensitivity (7.5 degrees a unit) and Y inverted, loaded as the options' Apply loads them.
				Options.InputSettings.MouseSensitivity = 1f;
				Options.InputSettings.InvertY = true;
				MouseLook.Instance.LoadSettings();
				EngineHost.MoveMouse(2f, 1f);
				TestGame.Run(1f);
				Assert.Equal(25f, camera.eulerAngles.y, 1);
				Assert.Equal(2.5f, Survivor.Signed(camera.eulerAngles.x), 1);
				Assert.Equal(25f, Survivor.Player.transform.eulerAngles.y, 1);
			}
			finally
			{
				Options.InputSettings.MouseSensitivity = sensitivity;
				Options.InputSettings.InvertY = invert;
			}
		}

		// ---- Job 14: survive ----

		[Fact]
		public void CaloriesAndFluidsDrainAsTheClockRuns()
		{
			Survivor.OnLand();
			float calories = Stats.calorieStorePercent, fluids = Stats.bodyFluidsPercent;
			TestGame.Run(5f);
			// Standing on land: the day's store over the day's length in seconds, times 1.2 / 2.5, times 1.25 for calories and
			// 0.5 for fluids.
			double perSecond = 1.0 / (1440.0 / Atmosphere.Instance.TimeScale) / 60.0 * 1.2 / 2.5;
			Assert.InRange((calories - Stats.calorieStorePercent) / (5.0 * perSecond * 1.25), 0.98, 1.02);
			Assert.InRange((fluids - Stats.bodyFluidsPercent) / (5.0 * perSecond * 0.5), 0.98, 1.02);
		}

		[Fact]
		public void BreathRunsOutUnderWaterAndDrowningHurtsUntilHeSurfaces()
		{
			TestGame.Island(Survivor.WaterSeed);
			var audio = PlayerAudioManager.Instance;
			var drowningTexture = Field<UITexture>(Stats, "drowningTexture");
			float breath = Stats.breath;
			TestGame.Run(1f);
			// Keeping still under water costs 2 breath a second.
			Assert.Equal(breath - 2f, Stats.breath, 1);

			Stats.breath = 0.5f;
			TestGame.Run(1f);
			Assert.Contains(StatusEffect.DROWNING, Stats.playerEffects);
			// Drowning takes 20% of the health left each second.
			Assert.InRange(Stats.healthPercent, 0.75f, 0.9f);
			Assert.True(audio.sourceDrowning.isPlaying);
			Assert.Equal(1f, audio.sourceDrowning.volume, 2);
			Assert.True(drowningTexture.enabled);
			Assert.Equal(1f, drowningTexture.alpha, 2);

			Survivor.Turn(0f, -60f);
			Survivor.Hold(KeyCode.W, 1.5f);
			Assert.True(Survivor.Player.isFloating);
			Assert.DoesNotContain(StatusEffect.DROWNING, Stats.playerEffects);
			// Breath comes back at 40 a second.
			Assert.True(Stats.breath > 30f);
			Assert.False(audio.sourceDrowning.isPlaying);
		}

		[Fact]
		public void TimedStatusEffectsExpireWhileLastingOnesStay()
		{
			Survivor.OnLand();
			// The effects are shared objects: a dose cured earlier in the process may have left its clock running.
			var poison = StatusEffect.POISON;
			poison.curEffectTime = 0f;
			try
			{
				Stats.ApplyStatusEffect(poison);
				Stats.ApplyStatusEffect(StatusEffect.BLEEDING);
				TestGame.Run(1f);
				Assert.InRange(poison.curEffectTime, 0.9f, 1.1f);
				Assert.True(Field<ParticleSystem>(Stats, "_bleedingParticles").isPlaying);

				// A dose of poison lasts 600 s; near its end it runs out and leaves the list, its clock back at 0.
				poison.curEffectTime = poison.effectTime - 0.5f;
				TestGame.Run(1f);
				Assert.DoesNotContain(poison, Stats.playerEffects);
				Assert.Equal(0f, poison.curEffectTime);
				// Bleeding (no time limit) stays until it is treated.
				Assert.Contains(StatusEffect.BLEEDING, Stats.playerEffects);
				Assert.True(Stats.RemoveStatusEffect(StatusEffect.BLEEDING));
				TestGame.Frame();
				Assert.False(Field<ParticleSystem>(Stats, "_bleedingParticles").isPlaying);
			}
			finally
			{
				poison.curEffectTime = 0f;
			}
		}

		[Fact]
		public void DamageHurtsAndDeathReturnsToTheTitle()
		{
			Survivor.OnLand();
			Stats.ApplyDamage(1000f);
			TestGame.Frame();
			Assert.Equal(0.8f, Stats.healthPercent, 2);
			Assert.True(Field<UITexture>(Stats, "damageTexture").enabled);
			Assert.True(Survivor.CameraClipPlaying("TakeDamage"));
			Assert.Equal("TakeDamage", Survivor.LastSound);
			Assert.True(PlayerAudioManager.Instance.sourceHeartBeat.isPlaying);

			Stats.ApplyDamage(4000f);
			TestGame.Run(1f);
			// The death sequence: locked, the arms collapse, the screen fades out, then the title.
			Assert.True(Survivor.Player.IsBusy);
			Assert.False(MouseLook.Instance.enabled);
			Assert.True(ArmsAnimation.Instance.GetComponent<Animation>()["Death_"].enabled);
			TestGame.Run(5f);
			Assert.Equal(0, Application.loadedLevel);
			Assert.True(PlayerMovement.Instance == null);
			Assert.True(TestGame.Find("UI Root/Menu/Main/Controls/Start").activeInHierarchy);
		}

		// ---- Job 15: look at and pick up ----

		[Fact]
		public void LooksAtAnItemAndPicksItUp()
		{
			Survivor.OnLand();
			var coconut = Survivor.Spawn("Coconut", Survivor.Ahead(1.8f));
			TestGame.Run(0.5f);
			Survivor.LookAt(coconut.transform.position);
			Assert.Same(coconut, PlayerCrafting.Instance.HitObject);
			var label = TestGame.Find("Player UI/Item Name").GetComponent<UILabel>();
			Assert.Equal("Coconut", label.text);

			Survivor.Press(KeyCode.E);
			Assert.True(Inventory.HasObject(coconut));
			// An empty hand takes what was picked up.
			Assert.Same(coconut, Inventory.HoldingObject);
			Assert.Same(Inventory.HoldingPlaceholder, coconut.transform.parent);
			Assert.True(coconut.IsPickedUp);
			Assert.Equal("Pickup", Survivor.LastSound);
			// The name fades out over a second.
			TestGame.Run(1.2f);
			Assert.Equal("", label.text);
		}

		[Fact]
		public void PickupStacksFourOfATypePerSlotAndAFullInventoryRefuses()
		{
			Survivor.OnLand();
			var spot = Survivor.Ahead(2f);
			var sticks = new List<InteractiveObject>();
			for (int i = 0; i < 33; i++) sticks.Add(Survivor.Spawn("Stick", spot));
			var rope = Survivor.Spawn("Rope", spot);
			TestGame.Frame();

			for (int i = 0; i < 5; i++) Assert.True(Inventory.PickupObject(sticks[i]));
			Assert.Equal(4, Inventory.InventorySlots[0].InteractiveObjects.Count);
			Assert.Same(sticks[4], Assert.Single(Inventory.InventorySlots[1].InteractiveObjects));

			for (int i = 5; i < 32; i++) Assert.True(Inventory.PickupObject(sticks[i]));
			Assert.All(Inventory.InventorySlots, slot => Assert.Equal(4, slot.InteractiveObjects.Count));
			Assert.False(Inventory.PickupObject(sticks[32]));
			Assert.False(Inventory.PickupObject(rope));
			Assert.Equal("InventoryFull", Survivor.LastSound);
			Assert.False(Inventory.HasObject(rope));
			Assert.False(rope.IsPickedUp);
			Assert.True(rope.gameObject.activeInHierarchy);
		}

		// ---- Job 16: inventory and hotbar ----

		[Fact]
		public void InventoryKeyShowsTheSlotsAndNumberKeysHoldWhatDropPutsBack()
		{
			Survivor.OnLand();
			var stick = Survivor.Spawn("Stick", Survivor.Ahead(2f));
			var rope = Survivor.Spawn("Rope", Survivor.Ahead(2f, 0.5f));
			var rope2 = Survivor.Spawn("Rope", Survivor.Ahead(2f, 1f));
			TestGame.Frame();
			Inventory.PickupObject(stick);
			Inventory.PickupObject(rope);
			Inventory.PickupObject(rope2);
			Assert.Same(stick, Inventory.HoldingObject);

			Survivor.Press(KeyCode.Tab);
			Assert.True(Inventory.IsOpen);
			Assert.True(TestGame.Find("Player UI/Inventory").activeSelf);
			Assert.True(Survivor.Player.IsBusy);
			Assert.False(MouseLook.Instance.enabled);
			Assert.Equal("1", TestGame.Find("Player UI/Inventory/Items/Slot1/Quantity").GetComponent<UILabel>().text);
			Assert.Equal("2", TestGame.Find("Player UI/Inventory/Items/Slot2/Quantity").GetComponent<UILabel>().text);
			Assert.Same(InteractiveTypeIcons.Instance.GetIcon(InteractiveObjectType.TOOLS_ROPE),
				TestGame.Find("Player UI/Inventory/Items/Slot2/Icon").GetComponent<UITexture>().mainTexture);
			Survivor.Press(KeyCode.Tab);
			Assert.False(Inventory.IsOpen);
			Assert.False(TestGame.Find("Player UI/Inventory").activeSelf);
			Assert.False(Survivor.Player.IsBusy);
			Assert.True(MouseLook.Instance.enabled);

			// (The frame after closing, the inventory takes no keys.)
			TestGame.Frame();
			Survivor.Press(KeyCode.Alpha2);
			Assert.Same(rope, Inventory.HoldingObject);
			Assert.Same(Inventory.HoldingPlaceholder, rope.transform.parent);
			Assert.False(stick.gameObject.activeSelf);

			Survivor.Press(KeyCode.Q);
			// Dropped half a unit ahead of him, pushed forward.
			var player = Survivor.Player.transform;
			Assert.Equal(0.5f, Vector3.Dot(rope.transform.position - player.position, player.forward), 1);
			TestGame.Run(0.5f);
			Assert.False(Inventory.HasObject(rope));
			Assert.False(rope.IsPickedUp);
			Assert.True(rope.gameObject.activeInHierarchy);
			Assert.False(rope.rigidbody.isKinematic);
			Assert.Same(TerrainGeneration.Instance.GetCurrentSavingNodeTransform(), rope.transform.parent);
			// The slot's next rope comes to hand.
			Assert.Same(rope2, Inventory.HoldingObject);

			Survivor.Press(KeyCode.Alpha1);
			Assert.Same(stick, Inventory.HoldingObject);
			Assert.True(stick.gameObject.activeSelf);
		}

		[Fact]
		public void SlotsShowHealthAndClicksAndTooltipsDescribeTheItem()
		{
			Survivor.OnLand();
			var axe = Survivor.Spawn("Axe", Survivor.Ahead(2f));
			var rope = Survivor.Spawn("Rope", Survivor.Ahead(2f, 0.5f));
			TestGame.Frame();
			Inventory.PickupObject(rope);
			Inventory.PickupObject(axe);
			axe.DurabilityPoints = axe.OriginalDurabilityPoints / 2f;

			Survivor.Press(KeyCode.Tab);
			var slot2 = TestGame.Find("Player UI/Inventory/Items/Slot2");
			Assert.True(slot2.transform.Find("Health").gameObject.activeSelf);
			Assert.Equal(0.5f, slot2.transform.Find("Health").GetComponent<UIProgressBar>().value, 3);
			Assert.False(TestGame.Find("Player UI/Inventory/Items/Slot1/Health").activeSelf);

			var tooltips = InventoryTooltips.Instance;
			UICamera.Hover(slot2);
			TestGame.Run(1.2f);
			Assert.True(Field<UISprite>(tooltips, "_tooltipBackgroundUISprite").enabled);
			Assert.Equal("Axe", Field<UILabel>(tooltips, "_nameUILabel").text);
			Assert.Equal("Tool", Field<UILabel>(tooltips, "_classificationLabel").text);
			Assert.Equal("50% Durability", Field<UILabel>(tooltips, "_propertiesUILabel").text);
			Assert.Equal(axe.Description, Field<UILabel>(tooltips, "_descriptionUILabel").text);
			UICamera.Hover(null);
			TestGame.Frame();
			Assert.False(Field<UISprite>(tooltips, "_tooltipBackgroundUISprite").enabled);

			// Clicking a slot holds its item and closes the inventory.
			TestGame.Click("Player UI/Inventory/Items/Slot2");
			Assert.Same(axe, Inventory.HoldingObject);
			Assert.False(Inventory.IsOpen);
		}

		// ---- Job 17: drag and throw ----

		[Fact]
		public void DragsAnItemAndThrowsIt()
		{
			TestGame.Island(Survivor.LandSeed);
			var crafting = PlayerCrafting.Instance;
			var joint = Field<SpringJoint>(crafting, "_draggingJoint");
			var log = ItemTests.Placed<InteractiveObject>("Log");
			ItemTests.Aim(log);

			EngineHost.Hold(KeyCode.Mouse1);
			TestGame.Run(0.2f);
			Assert.True(crafting.IsDragging);
			Assert.Same(log, crafting.DraggingObject);
			Assert.True(log.IsDragging);
			Assert.Same(log.rigidbody, joint.connectedBody);
			Assert.Equal(8f, log.rigidbody.drag);
			// Turning the view moves the joint along the crosshair, at the distance it was grabbed and 0.2 higher, and its
			// spring carries the log after it (hung by the point it was grabbed at, its middle lies lower).
			float distance = Vector3.Distance(Camera.main.transform.position, joint.transform.position);
			Survivor.Turn(0f, 0f);
			var camera = Camera.main.transform;
			var target = camera.position + camera.forward * distance + new Vector3(0f, 0.2f, 0f);
			Assert.True(Vector3.Distance(target, joint.transform.position) < 0.3f);
			Assert.True(new Vector2(target.x - log.transform.position.x, target.z - log.transform.position.z).magnitude < 0.6f);

			// Letting go drops it.
			EngineHost.Release(KeyCode.Mouse1);
			TestGame.Run(0.5f);
			Assert.False(crafting.IsDragging);
			Assert.Null(joint.connectedBody);
			Assert.False(log.IsDragging);
			Assert.Equal(log.OriginalDrag, log.rigidbody.drag);

			// UseItem while dragging throws it, at 6 a second along his facing.
			ItemTests.Aim(log);
			EngineHost.Hold(KeyCode.Mouse1);
			TestGame.Run(0.2f);
			Survivor.Press(KeyCode.Mouse0);
			TestGame.Frame();
			Assert.False(crafting.IsDragging);
			Assert.InRange(Vector3.Dot(log.rigidbody.velocity, Survivor.Player.transform.forward), 5f, 6.1f);
			EngineHost.Release(KeyCode.Mouse1);
			var from = log.transform.position;
			TestGame.Run(0.5f);
			Assert.True(log.transform.position.z > from.z + 2f);
		}
	}
}
