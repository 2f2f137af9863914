// The player rig that the intro (scene 1) and the island (scene 2) hold, built from the game's real classes with the
// references the scene file would set.
//
// Player(parent) puts three objects under parent (the roots when null) and returns the first:
//   Player         tag Player: Rigidbody (kinematic until the island's terrain has loaded), CapsuleCollider, AudioSource,
//                  PlayerAudioManager, PlayerMovement, PlayerStatistics, PlayerCrafting, PlayerInventory, PiscusBait
//     Camera Position    CameraMovement's anchor at the top of the capsule
//     Camera Group       CameraMovement.cameraGroup (CameraMovement moves it under Player Camera as it wakes):
//       Main Camera      Camera tagged MainCamera, AudioListener (the scene adds its image effects)
//       Arms             Animation, ArmsAnimation; Arms Rig/Left Arm (Watch: PlayerWatch, the broken-wrist bone, the
//                        bandage), Arms Rig/Right Arm/Holding (the held item), Cam Rig
//     Inventory          where picked-up items wait, inactive
//     Dragging Joint     Rigidbody and SpringJoint that PlayerCrafting drags with
//     Audio              PlayerAudioManager's drowning, running and heartbeat sources
//     Effects, Decals    PlayerStatistics' particles and screen decals; PlayerCrafting's build particles
//     Torch              Light, PlayerTorch
//   Player Camera  CameraMovement, MouseLook, Animation (the camera clips); Camera Rotation/Camera Animation
//   Player UI      UIPanel, PlayerUI: crosshairs, item name, the drowning/damage/poison textures, and Inventory
//                  (PlayerInventory's panel: Items table with Slot1..Slot8, each an InventorySlot)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static GameObject Player() { return Player(null); }

		public static GameObject Player(Transform parent)
		{
			// ---------- the body ----------
			var body = PlayerKit.Node("Player", parent, new Vector3(0f, 4f, 0f));
			body.tag = "Player";
			body.layer = LayerMask.NameToLayer("Ignore Raycast");
			var rigidbody = body.AddComponent<Rigidbody>();
			rigidbody.mass = 70f;
			// Held still until the island's terrain has loaded the player's node (TerrainGeneration releases it).
			rigidbody.isKinematic = true;
			var capsule = body.AddComponent<CapsuleCollider>();
			capsule.radius = 0.4f;
			capsule.height = 1.8f;
			body.AddComponent<AudioSource>();
			var audio = body.AddComponent<PlayerAudioManager>();
			var movement = body.AddComponent<PlayerMovement>();
			var stats = body.AddComponent<PlayerStatistics>();
			// PlayerCrafting updates before PlayerInventory: holding UseItem on a crafting group opens the recipes (its
			// ContextTimer marks the inventory busy that frame), and a short press is handed on to the inventory's use.
			var crafting = body.AddComponent<PlayerCrafting>();
			var inventory = body.AddComponent<PlayerInventory>();
			var bait = body.AddComponent<PiscusBait>();
			bait.Predetors = new[] { PiscusInspectionManager.PiscusType.ALL };

			var cameraPosition = PlayerKit.Node("Camera Position", body.transform, new Vector3(0f, 0.8f, 0f));

			// ---------- camera group: main camera and arms ----------
			var group = PlayerKit.Node("Camera Group", body.transform, new Vector3(0f, 0.8f, 0f));
			var mainCamera = PlayerKit.Node("Main Camera", group.transform);
			mainCamera.tag = "MainCamera";
			var camera = mainCamera.AddComponent<Camera>();
			camera.nearClipPlane = 0.05f;
			camera.farClipPlane = 1500f;
			mainCamera.AddComponent<AudioListener>();

			var armsGo = PlayerKit.Node("Arms", group.transform);
			PlayerKit.Animation(armsGo, PlayerKit.ArmClipNames);
			var arms = armsGo.AddComponent<ArmsAnimation>();
			var armsRig = PlayerKit.Node("Arms Rig", armsGo.transform);
			var leftArm = PlayerKit.Node("Left Arm", armsRig.transform, new Vector3(-0.25f, -0.2f, 0.4f));
			var rightArm = PlayerKit.Node("Right Arm", armsRig.transform, new Vector3(0.25f, -0.2f, 0.4f));
			var holding = PlayerKit.Node("Holding", rightArm.transform);
			var camRig = PlayerKit.Node("Cam Rig", armsGo.transform);
			Build.Set(arms, "playerTransform", rigidbody);
			Build.Set(arms, "_armsRig", armsRig.transform);
			Build.Set(arms, "_leftArm", leftArm.transform);
			Build.Set(arms, "_rightArm", rightArm.transform);
			Build.Set(arms, "_camRig", camRig.transform);

			// The watch on the left wrist, and what PlayerStatistics shows on that arm.
			var watch = PlayerWatchRig(leftArm.transform);
			var wrist = PlayerKit.Node("Wrist", leftArm.transform);
			var bandage = PlayerKit.Node("Bandage", leftArm.transform);
			PlayerKit.Renderer(bandage, "Bandage");

			// ---------- body children ----------
			var stored = PlayerKit.Node("Inventory", body.transform);
			var dragging = PlayerKit.Node("Dragging Joint", body.transform);
			dragging.AddComponent<Rigidbody>().isKinematic = true;
			// Stiff enough to carry a log (mass 2) about 0.4 under the point it is dragged to (which PlayerCrafting lifts 0.2).
			var joint = dragging.AddComponent<SpringJoint>();
			joint.spring = 50f;
			joint.damper = 5f;

			var audioGo = PlayerKit.Node("Audio", body.transform);
			audio.sourceDrowning = PlayerKit.Node("Drowning", audioGo.transform).AddComponent<AudioSource>();
			audio.sourceDrowning.loop = true;
			audio.sourceDrowning.clip = PlayerKit.Clip("Drowning");
			audio.sourceRunning = PlayerKit.Node("Running", audioGo.transform).AddComponent<AudioSource>();
			audio.sourceRunning.loop = true;
			audio.sourceRunning.clip = PlayerKit.Clip("Running");
			audio.sourceHeartBeat = PlayerKit.Node("Heartbeat", audioGo.transform).AddComponent<AudioSource>();
			audio.sourceHeartBeat.clip = PlayerKit.Clip("Heartbeat");
			audio.jump = PlayerKit.Clips("Jump");
			audio.land = PlayerKit.Clips("Land");
			audio.coughingClip = PlayerKit.Clips("Cough");
			audio.brokenWrist = PlayerKit.Clip("BrokenWrist");
			audio.vomit = PlayerKit.Clips("Vomit");
			audio.AirGasp_Quick = PlayerKit.Clips("AirGasp_Quick");
			audio.AirGasp_Light = PlayerKit.Clips("AirGasp_Light");
			audio.AirGasp_Med = PlayerKit.Clips("AirGasp_Med");
			audio.AirGasp_Heavy = PlayerKit.Clips("AirGasp_Heavy");
			audio.takeDamage = PlayerKit.Clips("TakeDamage");
			audio.takeDamageUnderwater = PlayerKit.Clips("TakeDamageUnderwater");
			audio.sharkAttack = PlayerKit.Clip("SharkAttack");
			audio.Loot_Reward = PlayerKit.Clips("LootReward");

			var effects = PlayerKit.Node("Effects", body.transform);
			var bleeding = PlayerKit.Node("Bleeding", effects.transform).AddComponent<ParticleSystem>();
			var bleedingUnderwater = PlayerKit.Node("BleedingUnderwater", effects.transform).AddComponent<ParticleSystem>();
			var vomit = PlayerKit.Node("Vomit", effects.transform).AddComponent<ParticleSystem>();
			var breath = PlayerKit.Node("Breath", effects.transform).AddComponent<ParticleSystem>();
			var buildParticles = PlayerKit.Node("BuildConfirmation", effects.transform).AddComponent<ParticleSystem>();
			var decals = PlayerKit.Node("Decals", body.transform);
			var bleedingDecal = PlayerKit.Node("Bleeding Decal", decals.transform);
			PlayerKit.Renderer(bleedingDecal, "BleedingDecal").sharedMaterial.color = new Color(1f, 0f, 0f, 0f);
			var poisonDecal = PlayerKit.Node("Poison Decal", decals.transform);
			PlayerKit.Renderer(poisonDecal, "PoisonDecal").sharedMaterial.color = new Color(0f, 1f, 0f, 0f);

			var torch = PlayerKit.Node("Torch", body.transform);
			var torchLight = torch.AddComponent<Light>();
			torchLight.enabled = false;
			var playerTorch = torch.AddComponent<PlayerTorch>();
			Build.Set(playerTorch, "_light", torchLight);
			Build.Set(playerTorch, "_targetTransform", mainCamera.transform);
			Build.Set(playerTorch, "_torchOnAudioClip", PlayerKit.Clip("TorchOn"));
			Build.Set(playerTorch, "_torchOffAudioClip", PlayerKit.Clip("TorchOff"));

			// ---------- camera rig ----------
			var rig = PlayerKit.Node("Player Camera", parent, body.transform.position + new Vector3(0f, 0.8f, 0f));
			var cameraMovement = rig.AddComponent<CameraMovement>();
			var cameraAnimation = rig.GetComponent<Animation>();
			foreach (var name in new[] { "Jump", "Land", "Land_High", "TakeDamage", "Vomit" }) cameraAnimation.AddClip(PlayerKit.AnimationClip(name), name);
			var rotation = PlayerKit.Node("Camera Rotation", rig.transform);
			var animationParent = PlayerKit.Node("Camera Animation", rotation.transform);
			cameraMovement.cameraGroup = group.transform;
			Build.Set(cameraMovement, "_cameraAnimationParent", animationParent.transform);
			Build.Set(cameraMovement, "_playerCameraPosition", cameraPosition.transform);
			Build.Set(cameraMovement, "_currentCameraPosition", cameraPosition.transform);
			Build.Set(cameraMovement, "_cameraRotation", rotation.transform);
			Build.Set(cameraMovement, "_playerRigidbody", rigidbody);
			// The eye sits 1.7 above the feet: the anchor is half the capsule plus this offset above the body's centre.
			Build.Set(cameraMovement, "_cameraHeightOffset", -0.1f);

			// ---------- UI ----------
			var ui = PlayerKit.Node("Player UI", parent);
			ui.AddComponent<UIPanel>();
			var playerUI = ui.AddComponent<PlayerUI>();
			var crosshair = PlayerKit.Node("Crosshair", ui.transform).AddComponent<UISprite>();
			crosshair.spriteName = "CROSSHAIR";
			crosshair.transform.localScale = Vector3.one * 0.3f;
			var interactCrosshair = PlayerKit.Node("Interact Crosshair", ui.transform).AddComponent<UISprite>();
			interactCrosshair.spriteName = "CROSSHAIR_INTERACT";
			interactCrosshair.enabled = false;
			var contextCrosshair = PlayerKit.Node("Context Crosshair", ui.transform).AddComponent<UISprite>();
			contextCrosshair.spriteName = "CROSSHAIR_CONTEXT";
			contextCrosshair.enabled = false;
			var itemName = PlayerKit.Node("Item Name", ui.transform).AddComponent<UILabel>();
			Build.Set(playerUI, "_UI", ui.GetComponent<UIPanel>());
			Build.Set(playerUI, "_defaultCrosshair", crosshair);
			Build.Set(playerUI, "_interactCrosshair", interactCrosshair);
			Build.Set(playerUI, "_contextCrosshair", contextCrosshair);
			Build.Set(playerUI, "_itemNameLabel", itemName);

			var drowning = PlayerKit.Node("Drowning", ui.transform).AddComponent<UITexture>();
			var damage = PlayerKit.Node("Damage", ui.transform).AddComponent<UITexture>();
			var poison = PlayerKit.Node("Poison", ui.transform).AddComponent<UITexture>();

			// The inventory panel starts shown; PlayerInventory.Start hides it.
			var inventoryGo = PlayerKit.Node("Inventory", ui.transform);
			var inventoryPanel = inventoryGo.AddComponent<UIPanel>();
			var inventoryTween = inventoryGo.AddComponent<TweenScale>();
			inventoryTween.from = Vector3.one * 0.9f;
			inventoryTween.to = Vector3.one;
			inventoryTween.duration = 0.2f;
			var table = PlayerKit.Node("Items", inventoryGo.transform).AddComponent<UITable>();
			var slots = new List<InventorySlot>();
			for (int i = 1; i <= PlayerInventory.INVENTORY_SLOTS; i++) slots.Add(InventorySlotRig("Slot" + i, table.transform));

			// ---------- the body's references ----------
			Build.Set(movement, "clipMask", PlayerKit.Mask(0, Layers.TERRAIN, Layers.TERRAIN_OBJECTS, Layers.CONSTRUCTION_OBJECTS, Layers.INTERACTIVE_TREES));

			Build.Set(stats, "drowningTexture", drowning);
			Build.Set(stats, "damageTexture", damage);
			Build.Set(stats, "poisonTexture", poison);
			Build.Set(stats, "_bleedingParticles", bleeding);
			Build.Set(stats, "_bleedingUnderWaterParticles", bleedingUnderwater);
			Build.Set(stats, "_vomitParticles", vomit);
			Build.Set(stats, "_breathParticles", breath);
			Build.Set(stats, "_brokenWristBone", wrist.transform);
			Build.Set(stats, "bleedingDecal", bleedingDecal);
			Build.Set(stats, "poisonDecal", poisonDecal);
			stats.armBandage = bandage;

			Build.Set(inventory, "_inventorySlots", slots);
			Build.Set(inventory, "_holdingPlaceholder", holding.transform);
			Build.Set(inventory, "_inventoryPlaceholder", stored.transform);
			Build.Set(inventory, "_inventoryGameObject", inventoryGo);
			Build.Set(inventory, "_inventoryUIPanel", inventoryPanel);
			Build.Set(inventory, "_inventoryItemsUITable", table);
			Build.Set(inventory, "_scaleUITweener", inventoryTween);
			Build.Set(inventory, "_backpackSound", PlayerKit.Clip("Backpack"));
			Build.Set(inventory, "_backpackSoundVolume", 0.5f);
			Build.Set(inventory, "_pickupSound", PlayerKit.Clip("Pickup"));
			Build.Set(inventory, "_pickupSoundVolume", 0.5f);
			Build.Set(inventory, "_inventoryFullSound", PlayerKit.Clip("InventoryFull"));
			Build.Set(inventory, "_inventoryFullSoundVolume", 0.5f);

			Build.Set(crafting, "_draggingLayermask", PlayerKit.Mask(0, Layers.TERRAIN, Layers.TERRAIN_OBJECTS, Layers.CONSTRUCTION_OBJECTS));
			Build.Set(crafting, "_interactingLayerMask", PlayerKit.Mask(Layers.INTERACTIVE_OBJECTS, Layers.CONSTRUCTION_OBJECTS,
				Layers.INTERACTIVE_TREES, Layers.INTERACTIVE_ANIMALS, Layers.INTERACTIVE_ANIMALS_COLLISION));
			Build.Set(crafting, "_craftingHighlightColor", new Color(1f, 0.31f, 0f, 1f));
			Build.Set(crafting, "_buildingHighlightColor", new Color(0f, 0.6f, 1f, 1f));
			Build.Set(crafting, "_draggingJoint", joint);
			Build.Set(crafting, "_draggingJointRigidbody", dragging.GetComponent<Rigidbody>());
			Build.Set(crafting, "_interactingDistance", 3f);
			Build.Set(crafting, "_buildConfirmationSound", PlayerKit.Clip("BuildConfirmation"));
			Build.Set(crafting, "_buildCancellationSound", PlayerKit.Clip("BuildCancellation"));
			Build.Set(crafting, "_buildConfirmationParticles", buildParticles);

			PlayerKit.JoinArmClips();
			return body;
		}

		// The wrist watch: PlayerWatch with its beeping source, the screen and strap renderers, the camera that renders the
		// watch face, and the face itself (mode 1: health, hunger and water bars; mode 2: clock, date, days, temperature).
		static PlayerWatch PlayerWatchRig(Transform arm)
		{
			var go = PlayerKit.Node("Watch", arm);
			go.AddComponent<AudioSource>();
			var watch = go.AddComponent<PlayerWatch>();
			var screen = PlayerKit.Node("Screen", go.transform);
			var screenRenderer = PlayerKit.Renderer(screen, "WatchScreen");
			var strap = PlayerKit.Node("Strap", go.transform);
			var strapRenderer = PlayerKit.Renderer(strap, "WatchStrap");
			strapRenderer.sharedMaterials = new[] { PlayerKit.Material("WatchStrap"), PlayerKit.Material("WatchBacklight") };
			var watchCamera = PlayerKit.Node("Watch Camera", go.transform).AddComponent<WatchCamera>();
			var face = PlayerKit.Node("Watch UI", go.transform);
			var panel = face.AddComponent<UIPanel>();
			var mode1 = PlayerKit.Node("Mode1", face.transform);
			var mode2 = PlayerKit.Node("Mode2", face.transform);
			Build.Set(watch, "_watchScreenCamera", watchCamera);
			Build.Set(watch, "_watchMode1", mode1);
			Build.Set(watch, "_watchMode2", mode2);
			Build.Set(watch, "_watchScreenRenderer", screenRenderer);
			Build.Set(watch, "_watchRenderer", strapRenderer);
			Build.Set(watch, "_beep", PlayerKit.Clip("Beep"));
			Build.Set(watch, "_beeping", PlayerKit.Clip("Beeping"));
			Build.Set(watch, "_watchUIPanel", panel);
			Build.Set(watch, "_healthBar", PlayerKit.Node("Health", mode1.transform).AddComponent<UISlider>());
			Build.Set(watch, "_hungerBar", PlayerKit.Node("Hunger", mode1.transform).AddComponent<UISlider>());
			Build.Set(watch, "_waterBar", PlayerKit.Node("Water", mode1.transform).AddComponent<UISlider>());
			Build.Set(watch, "_dayNightUISprite", PlayerKit.Node("DayNight", mode2.transform).AddComponent<UISprite>());
			Build.Set(watch, "_clockLabel", PlayerKit.Node("Clock", mode2.transform).AddComponent<UILabel>());
			Build.Set(watch, "_dateLabel", PlayerKit.Node("Date", mode2.transform).AddComponent<UILabel>());
			Build.Set(watch, "_temperatureLabel", PlayerKit.Node("Temperature", mode2.transform).AddComponent<UILabel>());
			Build.Set(watch, "_daysLabel", PlayerKit.Node("Days", mode2.transform).AddComponent<UILabel>());
			return watch;
		}

		// One inventory slot: the button, its count label, icon and health bar.
		static InventorySlot InventorySlotRig(string name, Transform table)
		{
			var go = PlayerKit.Node(name, table);
			var slot = go.AddComponent<InventorySlot>();
			var health = PlayerKit.Node("Health", go.transform);
			Build.Set(slot, "_quantityUILabel", PlayerKit.Node("Quantity", go.transform).AddComponent<UILabel>());
			Build.Set(slot, "_iconUITexture", PlayerKit.Node("Icon", go.transform).AddComponent<UITexture>());
			Build.Set(slot, "_slotButton", go.GetComponent<UIButton>());
			Build.Set(slot, "_healthBar", health.AddComponent<UIProgressBar>());
			Build.Set(slot, "_healthBarGameObject", health);
			return slot;
		}
	}

	// Small builders shared by Player(), Items() and Intro().
	static class PlayerKit
	{
		// The arm clips the game plays by name (ArmsAnimation, PrivateJet, PlayerStatistics' deaths, the sharks).
		public static readonly string[] ArmClipNames = {
			"T_Stance", "Pickup", "Watch", "Swim_Straight", "Swim_Straight_Drown", "Swim_Idle", "Swim_Forward", "Swim_Backward",
			"Swim_Left", "Swim_Right", "Ladder", "Tree_Climb", "Hammer_Idle", "Hammer_Use", "Axe_Idle", "Axe_Use",
			"Death_", "Death_Collapse", "Death_Drown", "Death_Shark_Nip", "Shark_PreAttack", "Shark_Atack" };

		// Clips the items play on the arms besides AnimationManager's (the spear's collect clip).
		public static readonly List<AnimationClip> ExtraArmClips = new List<AnimationClip>();

		public static GameObject Node(string name, Transform parent) { return Build.Node(name, parent); }
		public static GameObject Node(string name, Transform parent, Vector3 localPosition) { return Build.Node(name, parent, localPosition); }
		public static void SetLayer(Transform t, int layer) { Build.SetLayer(t, layer); }

		public static LayerMask Mask(params int[] layers)
		{
			int m = 0;
			foreach (var l in layers) m |= 1 << l;
			return m;
		}

		public static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false, false); }
		public static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }

		public static Material Material(string name)
		{
			var m = new Material(Shader.Find("BravaNia/Interactive Object"));
			m.name = name;
			return m;
		}

		public static Texture2D Texture(string name)
		{
			var t = new Texture2D(4, 4);
			t.name = name;
			return t;
		}

		public static MeshRenderer Renderer(GameObject go, string material)
		{
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			var r = go.AddComponent<MeshRenderer>();
			r.sharedMaterial = Material(material);
			return r;
		}

		// A clip of the given length (the time of its last key).
		public static AnimationClip AnimationClip(string name, float length = 1f)
		{
			var clip = new AnimationClip { name = name };
			clip.SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length, 0f)));
			return clip;
		}

		public static Animation Animation(GameObject go, params string[] clips)
		{
			var anim = go.AddComponent<Animation>();
			foreach (var name in clips) anim.AddClip(AnimationClip(name), name);
			if (clips.Length > 0) anim.clip = anim[clips[0]].clip;
			return anim;
		}

		// A type's idle clip and its use clip (its BASE combo), as AnimationManager hands them out.
		public static AnimationManager.AnimationCombo ArmClips(InteractiveObjectType type)
		{
			var combo = new AnimationManager.AnimationCombo { Type = type, TypeId = type.ToString(), IdleAnimation = AnimationClip(type + "_Idle") };
			combo.Combos[0].Value = AnimationClip(type + "_Use");
			return combo;
		}

		// The arms play every clip AnimationManager hands out (items' idle and use clips), so the arms' Animation holds them
		// too. Called by Player(), Items(), the intro and IslandParts.JoinItems; the last call joins them all.
		public static void JoinArmClips()
		{
			var arms = UnityEngine.Object.FindObjectOfType<ArmsAnimation>();
			var manager = UnityEngine.Object.FindObjectOfType<AnimationManager>();
			if (arms == null || manager == null) return;
			var anim = arms.GetComponent<Animation>();
			var clips = new List<AnimationClip>(ExtraArmClips);
			foreach (var combo in manager.Combos)
			{
				if (combo.IdleAnimation != null) clips.Add(combo.IdleAnimation);
				foreach (var typeCombo in combo.Combos) if (typeCombo.Value != null) clips.Add(typeCombo.Value);
			}
			foreach (var clip in clips) if (!anim[clip.name]) anim.AddClip(clip, clip.name);
		}
	}
}
