// The managers the player's jobs need and the item prefabs they use, built from the game's real classes with the
// references the scene file would set, plus a few items placed around the player so jobs 15-25 can be tried.
//
// Items() puts these roots at the top of the scene:
//   Item Managers      PrefabManager (every item prefab with its id), AudioManager (Filtered/Unfiltered sources),
//                      AnimationManager (an idle and a use clip per item type), InteractiveTypeIcons, CraftingMaterialPool
//   Construction UI    UICameraFallthrough (a press on empty space closes the menus), Popup (ConstructionPopupMenu:
//                      Menu/Scroll View/Options gets one Option(Clone) per recipe), Materials (ConstructionMaterialMenu),
//                      Tooltip (InventoryTooltips), Labelmaker (Labelmaker)
//   the item prefabs   (kept out of the scene; ItemPrefab(name) gives them to the tests)
//   the placed items   (not when a game is loaded: the save brings them back). They drop from above the player's start
//                      onto the ground around where he lands, by angle (0 = straight ahead, turning right):
//                      inner ring, 1.5 away, every 22.5 degrees (InnerRing): Water Bottle, Drinkable Coconut, Potato,
//                      Bucket, Bandage, Antibiotics, Antivenom, Morphine, Air Tank, Binoculars, Flashlight, Lighter,
//                      Lantern, Flare, Compass, Labelmaker;
//                      outer ring, 2.1 away, every 15 degrees from 11.25 (OuterRing): Coconut, -, three sticks (Campfire;
//                      Fire Pit, then Spit with the campfire they touch), -, Hammer, Axe, Knife, Log, -, stick rope stick
//                      (Crude Spear; Foundation or Floater with the hammer), -, Crude Spear, Fishing Rod, Fuel Can, Paddle,
//                      Unripe Banana, rope stick rope (Fish Trap; Door with the hammer), -, Speargun, Flare Gun, Torch,
//                      Goggles, Flippers, Rope;
//                      structures, about 3 away: 22.5 Campfire (2.5 away, touching the three sticks; a raw potato in its
//                      fire), 67.5 Locker, 97.5 Fish Trap (with seed 4242 under two metres of water), 157.5 Bed, 202.5 Door,
//                      262.5 Locked Hardcase, 300 Raft (floats) with its Boat Engine.
//                      They start at the top of the scene and go into TerrainGeneration's DumpedContainer as they start.
// Recipe results that PlayerCrafting loads with Resources.Load are registered under their asset paths (ResultPaths).
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Building;

namespace Host
{
	public static partial class Scenes
	{
		// The asset paths the recipe files name (src/Data/Construction Combinations), without ".prefab".
		public static readonly Dictionary<string, string> ResultPaths = new Dictionary<string, string> {
			{ "Campfire", "Prefabs/StrandedObjects/Crafting/Campfire" },
			{ "Crude Spear", "Prefabs/StrandedObjects/Tools/Crude Spear" },
			{ "Fish Trap", "Prefabs/StrandedObjects/Crafting/Fish Trap" },
			{ "Foundation", "Prefabs/StrandedObjects/Building/Foundation" },
			{ "Door", "Prefabs/StrandedObjects/Building/Door" },
			{ "Support", "Prefabs/StrandedObjects/Building/Support" },
			{ "Wall", "Prefabs/StrandedObjects/Building/Wall" },
			{ "Roof", "Prefabs/StrandedObjects/Building/Roof" },
			{ "Steps", "Prefabs/StrandedObjects/Building/Steps" },
			{ "Floater", "Prefabs/StrandedObjects/Building/Floater" },
			{ "Raft Support", "Prefabs/StrandedObjects/Building/Raft Support" },
			{ "Cocktail", "Prefabs/StrandedObjects/Tutorial/Cocktail" } };

		static readonly Dictionary<string, GameObject> _itemPrefabs = new Dictionary<string, GameObject>();

		// An item prefab of the last Items()/Intro() build by name ("Stick", "Campfire", "Cocktail Items", ...).
		public static GameObject ItemPrefab(string name) { GameObject go; return _itemPrefabs.TryGetValue(name, out go) ? go : null; }

		public static void Items()
		{
			var prefabs = ItemParts(null);
			PlaceWorldItems(prefabs);
			PlayerKit.JoinArmClips();
		}

		// The managers, menus and prefabs under parent (the roots when null); Intro() passes its scene container.
		static Dictionary<string, GameObject> ItemParts(Transform parent)
		{
			_itemPrefabs.Clear();
			PlayerKit.ExtraArmClips.Clear();

			// ---------- managers ----------
			var managers = PlayerKit.Node("Item Managers", parent);
			var prefabManager = managers.AddComponent<PrefabManager>();
			var audioManager = managers.AddComponent<AudioManager>();
			Build.Set(audioManager, "_filteredAudio", PlayerKit.Node("Filtered Audio", managers.transform).AddComponent<AudioSource>());
			Build.Set(audioManager, "_unfilteredAudio", PlayerKit.Node("Unfiltered Audio", managers.transform).AddComponent<AudioSource>());
			audioManager.AUDIOSOURCE_PLAYER = PlayerKit.Node("Player Audio", managers.transform).AddComponent<AudioSource>();
			audioManager.AUDIOSOURCE_PLAYER_FOOTSTEPS = PlayerKit.Node("Footsteps Audio", managers.transform).AddComponent<AudioSource>();
			audioManager.AUDIOSOURCE_ENVIRONMENT = PlayerKit.Node("Environment Audio", managers.transform).AddComponent<AudioSource>();
			audioManager.SOUNDEFFECT_COOKING_COMPLETED = PlayerKit.Clip("CookingCompleted");
			var animationManager = managers.AddComponent<AnimationManager>();
			var icons = managers.AddComponent<InteractiveTypeIcons>();
			var pool = managers.AddComponent<CraftingMaterialPool>();
			Build.Set(pool, "_pooledParent", PlayerKit.Node("Pool", managers.transform).transform);
			// Nothing pops materials from the pool, so it pre-builds none.
			Build.Set(pool, "_materials", new InteractiveObject[0]);

			ConstructionMenus(parent);

			// ---------- prefabs ----------
			var items = new ItemBuilder(parent);
			items.BuildAll();

			var references = new List<PrefabReference>();
			var iconList = new List<InteractiveTypeIcons.InteractiveTypeIcon>();
			var combos = new List<AnimationManager.AnimationCombo>();
			var types = new HashSet<InteractiveObjectType>();
			foreach (var pair in items.Prefabs)
			{
				var go = pair.Value;
				var io = go.GetComponent<InteractiveObject>();
				if (io != null && types.Add(io.Type))
				{
					iconList.Add(new InteractiveTypeIcons.InteractiveTypeIcon { Type = io.Type, TypeId = io.Type.ToString(), Icon = PlayerKit.Texture(io.Type.ToString()) });
					combos.Add(PlayerKit.ArmClips(io.Type));
				}
				var saveable = go.GetComponent<SaveablePrefab>();
				if (saveable != null && !items.SceneOnly.Contains(pair.Key))
				{
					saveable.PrefabId = "Items/" + pair.Key;
					references.Add(new PrefabReference { gameObject = go, prefabId = saveable.PrefabId });
				}
				_itemPrefabs[pair.Key] = go;
				EngineHost.Prefab(go);
			}
			Build.Set(prefabManager, "_serializedPrefabReferences", references);
			Build.Set(icons, "_icons", iconList);
			Build.Set(animationManager, "_combos", combos);

			foreach (var result in ResultPaths) EngineHost.RegisterResource(result.Value, items.Prefabs[result.Key]);
			return items.Prefabs;
		}

		// ConstructionPopupMenu, ConstructionMaterialMenu, InventoryTooltips and Labelmaker with their widgets; their windows
		// start closed.
		static void ConstructionMenus(Transform parent)
		{
			var ui = PlayerKit.Node("Construction UI", parent);
			// Presses on empty space land here and close the menus.
			ui.AddComponent<UICameraFallthrough>();

			// The recipe list. Options are added under Menu/Scroll View/Options from the Option prefab.
			var popupGo = PlayerKit.Node("Popup", ui.transform);
			var popup = popupGo.AddComponent<ConstructionPopupMenu>();
			var menu = PlayerKit.Node("Menu", popupGo.transform);
			var mainPanel = menu.AddComponent<UIPanel>();
			var menuTween = menu.AddComponent<TweenScale>();
			menuTween.from = Vector3.one * 0.9f;
			menuTween.duration = 0.2f;
			var background = PlayerKit.Node("Background", menu.transform).AddComponent<UISprite>();
			var buildLabel = PlayerKit.Node("Build Label", menu.transform).AddComponent<UILabel>();
			buildLabel.text = "BUILD";
			var craftLabel = PlayerKit.Node("Craft Label", menu.transform).AddComponent<UILabel>();
			craftLabel.text = "CRAFT";
			var scrollView = PlayerKit.Node("Scroll View", menu.transform);
			var scrollPanel = scrollView.AddComponent<UIPanel>();
			scrollPanel.topAnchor.absolute = -10;
			scrollPanel.bottomAnchor.absolute = 10;
			var options = PlayerKit.Node("Options", scrollView.transform);
			var optionsTable = options.AddComponent<UITable>();
			optionsTable.padding = new Vector2(0f, 2f);
			menu.SetActive(false);

			var option = PlayerKit.Node("Option", null);
			var optionWidget = option.AddComponent<UIWidget>();
			optionWidget.height = 30;
			var popupOption = option.AddComponent<ConstructionPopupOption>();
			Build.Set(popupOption, "_labelUILabel", PlayerKit.Node("Label", option.transform).AddComponent<UILabel>());
			Build.Set(popupOption, "_iconUISprite", PlayerKit.Node("Icon", option.transform).AddComponent<UISprite>());
			Build.Set(popupOption, "_backgroundUISprite", PlayerKit.Node("Background", option.transform).AddComponent<UISprite>());
			Build.Set(popupOption, "_optionUIWidget", optionWidget);
			EngineHost.Prefab(option);

			Build.Set(popup, "_optionTable", options);
			Build.Set(popup, "_optionPrefab", option);
			Build.Set(popup, "_menuGameObject", menu);
			Build.Set(popup, "_mainUIPanel", mainPanel);
			Build.Set(popup, "_scrollviewUIPanel", scrollPanel);
			Build.Set(popup, "_optionsTableUITable", optionsTable);
			Build.Set(popup, "_backgroundUISprite", background);
			Build.Set(popup, "_buildUILabel", buildLabel);
			Build.Set(popup, "_craftUILabel", craftLabel);
			Build.Set(popup, "_scaleUITweener", menuTween);
			Build.Set(popup, "_scrollviewTransform", scrollView.transform);
			Build.Set(popup, "_popupOpenSound", PlayerKit.Clip("PopupOpen"));
			Build.Set(popup, "_popupCloseSound", PlayerKit.Clip("PopupClose"));

			// The materials a hovered recipe needs.
			var materialsGo = PlayerKit.Node("Materials", ui.transform);
			var materials = materialsGo.AddComponent<ConstructionMaterialMenu>();
			var materialsBackground = PlayerKit.Node("Background", materialsGo.transform);
			var materialsSprite = materialsBackground.AddComponent<UISprite>();
			var materialsScale = materialsBackground.AddComponent<TweenScale>();
			var materialsAlpha = materialsBackground.AddComponent<TweenAlpha>();
			materialsAlpha.from = 0f;
			var header = PlayerKit.Node("Header", materialsBackground.transform).AddComponent<UILabel>();
			header.height = 20;
			var description = PlayerKit.Node("Description", materialsBackground.transform).AddComponent<UILabel>();
			description.height = 40;
			var table = PlayerKit.Node("Table", materialsBackground.transform);
			var grid = table.AddComponent<UIGrid>();
			grid.cellHeight = 24f;
			var tableWidget = table.AddComponent<UIWidget>();

			var material = PlayerKit.Node("Material", null);
			var materialOption = material.AddComponent<ConstructionMaterialOption>();
			Build.Set(materialOption, "_materialIconUISprite", PlayerKit.Node("Icon Frame", material.transform).AddComponent<UISprite>());
			Build.Set(materialOption, "_materialIconUITexture", PlayerKit.Node("Icon", material.transform).AddComponent<UITexture>());
			Build.Set(materialOption, "_materialUILabel", PlayerKit.Node("Label", material.transform).AddComponent<UILabel>());
			EngineHost.Prefab(material);

			Build.Set(materials, "_constructionMaterialTransform", materialsGo.transform);
			Build.Set(materials, "_materialTable", table);
			Build.Set(materials, "_materialTableUIGrid", grid);
			Build.Set(materials, "_materialTableUIWidget", tableWidget);
			Build.Set(materials, "_backgroundSprite", materialsBackground.transform);
			Build.Set(materials, "_backgroundUISprite", materialsSprite);
			Build.Set(materials, "_tweenScale", materialsScale);
			Build.Set(materials, "_tweenAlpha", materialsAlpha);
			Build.Set(materials, "_headerUILabel", header);
			Build.Set(materials, "_descriptionUILabel", description);
			Build.Set(materials, "_materialPrefab", material);

			// The inventory slots' tooltip.
			var tooltipGo = PlayerKit.Node("Tooltip", ui.transform);
			var tooltips = tooltipGo.AddComponent<InventoryTooltips>();
			var tooltipBackground = PlayerKit.Node("Background", tooltipGo.transform);
			var tooltipScale = tooltipBackground.AddComponent<TweenScale>();
			var tooltipAlpha = tooltipBackground.AddComponent<TweenAlpha>();
			tooltipAlpha.from = 0f;
			Build.Set(tooltips, "_classificationColors", new[] {
				new InventoryTooltips.ClassificationColor { Classification = InteractiveObjectClassification.Tool, Color = new Color(0.4f, 0.7f, 1f, 1f) },
				new InventoryTooltips.ClassificationColor { Classification = InteractiveObjectClassification.Craftable, Color = new Color(1f, 0.31f, 0f, 1f) },
				new InventoryTooltips.ClassificationColor { Classification = InteractiveObjectClassification.Medical, Color = new Color(1f, 0.2f, 0.2f, 1f) },
				new InventoryTooltips.ClassificationColor { Classification = InteractiveObjectClassification.Food, Color = new Color(0.4f, 1f, 0.4f, 1f) },
				new InventoryTooltips.ClassificationColor { Classification = InteractiveObjectClassification.Awesome, Color = new Color(1f, 0.9f, 0f, 1f) } });
			Build.Set(tooltips, "_tooltipBackgroundUISprite", tooltipBackground.AddComponent<UISprite>());
			Build.Set(tooltips, "_propertyIcon", PlayerKit.Node("Property Icon", tooltipBackground.transform).AddComponent<UISprite>());
			Build.Set(tooltips, "_nameUILabel", PlayerKit.Node("Name", tooltipBackground.transform).AddComponent<UILabel>());
			Build.Set(tooltips, "_classificationLabel", PlayerKit.Node("Classification", tooltipBackground.transform).AddComponent<UILabel>());
			Build.Set(tooltips, "_descriptionUILabel", PlayerKit.Node("Description", tooltipBackground.transform).AddComponent<UILabel>());
			Build.Set(tooltips, "_propertiesUILabel", PlayerKit.Node("Properties", tooltipBackground.transform).AddComponent<UILabel>());
			Build.Set(tooltips, "_tweenScale", tooltipScale);
			Build.Set(tooltips, "_tweenAlpha", tooltipAlpha);
			Build.Set(tooltips, "_popupShowClip", PlayerKit.Clip("TooltipShow"));

			// The label maker's rename window.
			var labelmakerGo = PlayerKit.Node("Labelmaker", ui.transform);
			var labelmaker = labelmakerGo.AddComponent<Labelmaker>();
			var window = PlayerKit.Node("Window", labelmakerGo.transform);
			var windowTween = window.AddComponent<TweenScale>();
			var input = PlayerKit.Node("Input", window.transform).AddComponent<UIInput>();
			input.characterLimit = 24;
			var ok = PlayerKit.Node("OK", window.transform).AddComponent<UIButton>();
			var cancel = PlayerKit.Node("Cancel", window.transform).AddComponent<UIButton>();
			window.SetActive(false);
			Build.Set(labelmaker, "_labelMakerGameObject", window);
			Build.Set(labelmaker, "_UIInput", input);
			Build.Set(labelmaker, "_scaleUITweener", windowTween);
			Build.Set(labelmaker, "_okButton", ok);
			Build.Set(labelmaker, "_cancelButton", cancel);
			Build.Set(labelmaker, "_popupOpenSound", PlayerKit.Clip("PopupOpen"));
			Build.Set(labelmaker, "_popupCloseSound", PlayerKit.Clip("PopupClose"));
		}

		// The placed items of the island (see the layout at the top), instances of the prefabs as a scene holds them. They
		// start at the top of the scene, so as they start InteractiveObject.Parent puts them in TerrainGeneration's dumped
		// container, from where saves take them into their node. A loaded game gets them back from the save instead.
		static void PlaceWorldItems(Dictionary<string, GameObject> prefabs)
		{
			if (Game.State == GameState.LOAD_GAME) return;
			var player = GameObject.FindGameObjectWithTag("Player");
			Vector3 centre = player != null ? player.transform.position : new Vector3(0f, 4f, 0f);

			// Each drops from 0.8 above the player's start onto the ground below it, at its angle and distance.
			Func<float, float, Vector3> around = (angle, distance) =>
				centre + new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * distance, 0.8f, Mathf.Cos(angle * Mathf.Deg2Rad) * distance);
			// Long things stand on end, so they take no room from their neighbours.
			Func<string, Vector3, GameObject> place = (name, position) =>
			{
				var size = prefabs[name].GetComponent<BoxCollider>() ? prefabs[name].GetComponent<BoxCollider>().size : Vector3.one;
				var rotation = size.z > 0.6f && size.z > size.x * 2f ? Quaternion.Euler(-90f, 0f, 0f) : Quaternion.identity;
				var go = (GameObject)UnityEngine.Object.Instantiate(prefabs[name], position, rotation);
				go.name = name;
				return go;
			};

			GameObject compass = null;
			for (int i = 0; i < InnerRing.Length; i++)
			{
				var go = place(InnerRing[i], around(i * 22.5f, 1.5f));
				if (InnerRing[i] == "Compass") compass = go;
			}
			// The placed compass's waypoint stands in the world, not in the compass's hand (the prefab's own child would be
			// carried about with it).
			var waypoint = PlayerKit.Node("Compass Waypoint", null);
			PlayerKit.Renderer(waypoint, "Waypoint");
			waypoint.SetActive(false);
			Build.Set(compass.GetComponent<InteractiveObject_COMPASS>(), "_waypoint", waypoint.transform);
			for (int i = 0; i < OuterRing.Length; i++)
			{
				float angle = 11.25f + i * 15f;
				string[] group;
				if (!CraftingGroups.TryGetValue(OuterRing[i], out group))
				{
					if (OuterRing[i] != "") place(OuterRing[i], around(angle, 2.1f));
					continue;
				}
				// A crafting group: side by side across the ring, their triggers touching each other and no one else's.
				var across = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0f, -Mathf.Sin(angle * Mathf.Deg2Rad));
				for (int j = 0; j < group.Length; j++)
					place(group[j], around(angle, 2.1f) + across * ((j - 1) * 0.3f)).name = group[j] + " " + OuterRing[i].Substring(6) + "." + (j + 1);
			}

			// Structures: they drop onto the ground too (those the prefabs hold still are let go here).
			Func<string, float, float, GameObject> structure = (name, angle, distance) =>
			{
				var go = place(name, around(angle, distance));
				go.GetComponent<Rigidbody>().isKinematic = false;
				return go;
			};
			var campfire = structure("Campfire", 22.5f, 2.5f);
			place("Potato", campfire.transform.position + new Vector3(0f, 0.4f, 0f)).name = "Raw Potato";
			structure("Locker", 67.5f, 3f);
			structure("Locked Hardcase", 262.5f, 2.9f);
			structure("Bed", 157.5f, 3.4f);
			structure("Door", 202.5f, 2.8f);
			structure("Fish Trap", 97.5f, 3f);
			// The raft with its engine on the far side, facing the raft's middle as placing it there would leave it.
			var raft = structure("Raft", 300f, 3.7f);
			var outward = new Vector3(Mathf.Sin(300f * Mathf.Deg2Rad), 0f, Mathf.Cos(300f * Mathf.Deg2Rad));
			var engine = place("Boat Engine", raft.transform.position + outward * 1.1f + new Vector3(0f, 0.3f, 0f));
			engine.transform.forward = (raft.transform.position - engine.transform.position).normalized;
			Build.Set(engine.GetComponent<ConstructionObject_BOATENGINE>(), "_raft", raft.GetComponent<ConstructionObject_RAFT>());
			engine.GetComponent<FixedJoint>().connectedBody = raft.GetComponent<Rigidbody>();
		}

		// The placed items by angle: the inner ring (1.5 from the player, every 22.5 degrees from straight ahead, turning
		// right) and the outer ring (2.1 away, every 15 degrees from 11.25, so never in line with the inner ring); "Group n" is
		// crafting group n, "" an empty place.
		public static readonly string[] InnerRing = {
			"Water Bottle", "Drinkable Coconut", "Potato", "Bucket", "Bandage", "Antibiotics", "Antivenom", "Morphine",
			"Air Tank", "Binoculars", "Flashlight", "Lighter", "Lantern", "Flare", "Compass", "Labelmaker" };
		public static readonly string[] OuterRing = {
			"Coconut", "", "Group 1", "", "Hammer", "Axe", "Knife", "Log", "", "Group 2", "", "Crude Spear",
			"Fishing Rod", "Fuel Can", "Paddle", "Unripe Banana", "Group 3", "", "Speargun", "Flare Gun", "Torch", "Goggles", "Flippers", "Rope" };
		// The crafting groups: three sticks (Campfire; Fire Pit, then Spit with the campfire beside them), stick, rope, stick
		// (Crude Spear; Foundation or Floater with the hammer), rope, stick, rope (Fish Trap; Door with the hammer).
		public static readonly Dictionary<string, string[]> CraftingGroups = new Dictionary<string, string[]> {
			{ "Group 1", new[] { "Stick", "Stick", "Stick" } },
			{ "Group 2", new[] { "Stick", "Rope", "Stick" } },
			{ "Group 3", new[] { "Rope", "Stick", "Rope" } } };

		// Builds the item prefabs: the real components with blank art, the values the prefabs would carry.
		sealed class ItemBuilder
		{
			readonly Transform _parent;
			public readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
			// Prefabs of the intro only, which saves never name.
			public readonly HashSet<string> SceneOnly = new HashSet<string> { "Cocktail Items", "Cocktail", "Tutorial Lighter" };

			public ItemBuilder(Transform parent) { _parent = parent; }

			GameObject Node(string name, Transform parent, Vector3 localPosition) { return PlayerKit.Node(name, parent, localPosition); }

			// An interactive object as the prefabs carry it: rigidbody, box collider, a renderer, its name, type and flags.
			T Item<T>(string name, InteractiveObjectType type, InteractiveObjectClassification classification, Vector3 size, string description, params string[] flags) where T : InteractiveObject
			{
				var go = PlayerKit.Node(name, _parent);
				go.AddComponent<Rigidbody>().mass = Mathf.Max(0.2f, size.x * size.y * size.z * 20f);
				if (size != Vector3.zero) go.AddComponent<BoxCollider>().size = size;
				PlayerKit.Renderer(go, name);
				var io = go.AddComponent<T>();
				Build.Set(io, "_displayName", name);
				Build.Set(io, "_typeId", type.ToString());
				Build.Set(io, "_type", type);
				Build.Set(io, "_classification", classification);
				Build.Set(io, "_description", description);
				io.holdingPosition = new InteractiveObject.HoldingPosition { LocalPosition = new Vector3(0f, 0f, 0.1f), LocalRotation = Quaternion.identity };
				foreach (var flag in flags) Build.Set(io, flag, true);
				go.layer = io is ConstructionObject ? Layers.CONSTRUCTION_OBJECTS : Layers.INTERACTIVE_OBJECTS;
				Prefabs[name] = go;
				return io;
			}

			// The trigger crafting groups are made of (ConstructionTrigger finds its ConstructionObject on the parent).
			ConstructionTrigger Trigger(ConstructionObject co, float radius)
			{
				var go = Node("TriggerCollider", co.transform, Vector3.zero);
				go.layer = Layers.IGNORE_RAYCAST;
				var sphere = go.AddComponent<SphereCollider>();
				sphere.isTrigger = true;
				sphere.radius = radius;
				var trigger = go.AddComponent<ConstructionTrigger>();
				Build.Set(co, "_constructionTrigger", trigger);
				return trigger;
			}

			ConstructionObject Material(string name, InteractiveObjectType type, Vector3 size, string description)
			{
				var co = Item<ConstructionObject>(name, type, InteractiveObjectClassification.Craftable, size, description, "_canPickup", "_canDrag", "_isCraftable", "_isBuildable");
				// Triggers 0.6 across: a stick standing on end touches the rope lying beside it (0.3 across, 0.45 lower), and
				// the three materials a cancelled recipe gives back (0.52 apart) touch each other.
				Trigger(co, 0.3f);
				return co;
			}

			void Tool<T>(string name, InteractiveObjectType type, Vector3 size, string description, float damage, float durability) where T : InteractiveObject
			{
				var io = Item<T>(name, type, InteractiveObjectClassification.Tool, size, description, "_canPickup", "_canDrag", "_canUseOnObjects", "_canDamage");
				Build.Set(io, "_damage", damage);
				Build.Set(io, "_durabilityPoints", durability);
			}

			InteractiveObject_FOOD Food<T>(string name, InteractiveObjectType type, int calories, int hydration, int servings, float vomitChance, string description) where T : InteractiveObject_FOOD
			{
				var food = Item<T>(name, type, InteractiveObjectClassification.Food, new Vector3(0.15f, 0.15f, 0.15f), description, "_canPickup", "_canDrag", "_canUse");
				Build.Set(food, "_calories", calories);
				Build.Set(food, "_hydration", hydration);
				Build.Set(food, "_servings", servings);
				Build.Set(food, "_vomitChance", vomitChance);
				Build.Set(food, "_pickSound", PlayerKit.Clip("Pick"));
				return food;
			}

			void Medical(string name, InteractiveObjectType type, string description)
			{
				var io = Item<InteractiveObject_MEDICAL>(name, type, InteractiveObjectClassification.Medical, new Vector3(0.12f, 0.06f, 0.12f), description, "_canPickup", "_canDrag", "_canUse");
				Build.Set(io, "_durabilityPoints", 1f);
			}

			public void BuildAll()
			{
				// ---------- crafting materials ----------
				var stick = Material("Stick", InteractiveObjectType.CRAFTING_STICK, new Vector3(0.1f, 0.1f, 0.9f), "A dry stick. Burns, and lashes into bigger things.");
				Build.Set(stick.gameObject.AddComponent<Burning>(), "_fuelPoints", 90f);
				Material("Rope", InteractiveObjectType.TOOLS_ROPE, new Vector3(0.15f, 0.05f, 0.15f), "Lashing, to tie things together.");

				var log = Item<InteractiveObject_LOG>("Log", InteractiveObjectType.CRAFTING_STICK_LOG, InteractiveObjectClassification.Craftable, new Vector3(0.25f, 0.25f, 1.6f),
					"A palm log.", "_canDrag", "_isDamageable");
				Build.Set(log, "_healthPoints", 30f);
				Build.Set(log, "_damageSound", PlayerKit.Clip("LogHit"));
				Build.Set(log, "_splitSound", PlayerKit.Clip("LogSplit"));
				Build.Set(log.gameObject.AddComponent<Burning>(), "_fuelPoints", 240f);

				// ---------- food and water ----------
				var drinkable = Food<InteractiveObject_FOOD>("Drinkable Coconut", InteractiveObjectType.FOOD_COCONUT_DRINKABLE, 60, 200, 2, 0f, "An opened coconut: milk to drink.");
				var coconut = Item<InteractiveObject_COCONUT>("Coconut", InteractiveObjectType.FOOD_COCONUT, InteractiveObjectClassification.Food, new Vector3(0.2f, 0.2f, 0.2f),
					"A coconut. Open it with a blade.", "_canPickup", "_canDrag", "_isDamageable", "_canModify");
				Build.Set(coconut, "_healthPoints", 5f);
				Build.Set(coconut, "_modifiedPrefab", drinkable.gameObject);
				var potato = Food<InteractiveObject_FOOD>("Potato", InteractiveObjectType.FOOD_POTATO, 300, 20, 2, 0f, "Better cooked.");
				var potatoCooking = potato.gameObject.AddComponent<Cooking>();
				Build.Set(potatoCooking, "_hasToBeCooked", true);
				Build.Set(potatoCooking, "_cookingPoints", 8f);
				Build.Set(potato, "_canAttach", true);
				Build.Set(potato, "_canStab", true);
				Food<InteractiveObject_FOOD>("Water Bottle", InteractiveObjectType.FOOD_WATER_BOTTLE, 0, 500, 2, 0f, "Fresh water.");
				// What a shark carcass is cut into (the island's carcass names it).
				var meatCooking = Food<InteractiveObject_FOOD>("Shark Meat", InteractiveObjectType.FOOD_SHARK_MEAT, 400, 40, 2, 0f, "Raw shark. Cook it.").gameObject.AddComponent<Cooking>();
				Build.Set(meatCooking, "_hasToBeCooked", true);
				Build.Set(meatCooking, "_cookingPoints", 30f);
				Build.Set(Food<InteractiveObject_FOOD>("Unripe Banana", InteractiveObjectType.FOOD_BANANA_UNRIPE, 100, 10, 1, 0f, "Green and bitter."), "_isPoisonous", true);

				var bucket = Food<InteractiveObject_BUCKET>("Bucket", InteractiveObjectType.TOOLS_BUCKET, 0, 400, 4, 0f, "Fills in the sea or the rain.");
				bucket.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
				Build.Set(bucket, "_classification", InteractiveObjectClassification.Tool);
				Build.Set(bucket, "_destroyOnEmptyServings", false);
				// Interactive, so a water bottle held to it is filled (InteractWithObject).
				Build.Set(bucket, "_isInteractive", true);
				Build.Set(bucket, "_fillPoint", Node("Fill Point", bucket.transform, new Vector3(0f, 0.1f, 0f)).transform);
				Build.Set(bucket, "_waterPlane", Node("Water", bucket.transform, Vector3.zero).transform);
				Build.Set(bucket, "_waterParticles", Node("Pouring", bucket.transform, Vector3.zero).AddComponent<ParticleSystem>());
				var bucketCooking = bucket.gameObject.AddComponent<Cooking>();
				Build.Set(bucketCooking, "_hasToBeCooked", true);
				Build.Set(bucketCooking, "_cookingPoints", 30f);

				// ---------- medical ----------
				Medical("Bandage", InteractiveObjectType.MEDICAL_BANDAGE, "Stops bleeding.");
				Medical("Antibiotics", InteractiveObjectType.MEDICAL_ANTIBIOTICS, "Cures illness.");
				Medical("Antivenom", InteractiveObjectType.MEDICAL_ANTIVENOM, "Cures poison.");
				Medical("Morphine", InteractiveObjectType.MEDICAL_MORPHINE, "Eases broken bones.");

				// ---------- tools ----------
				Tool<InteractiveObject_HAMMER>("Hammer", InteractiveObjectType.TOOLS_HAMMER, new Vector3(0.1f, 0.05f, 0.35f), "Hold it to build.", 5f, 50f);
				Tool<InteractiveObject>("Axe", InteractiveObjectType.TOOLS_AXE, new Vector3(0.15f, 0.05f, 0.5f), "Fells trees.", 25f, 60f);
				Tool<InteractiveObject>("Knife", InteractiveObjectType.TOOLS_KNIFE_SML, new Vector3(0.06f, 0.06f, 0.25f), "Cuts and opens.", 10f, 80f);

				var lighter = Lighter("Lighter");
				var tutorialLighter = Lighter("Tutorial Lighter");

				var spear = Item<InteractiveObject_SPEAR>("Crude Spear", InteractiveObjectType.TOOLS_CRUDE_SPEAR, InteractiveObjectClassification.Tool, new Vector3(0.05f, 0.05f, 1.8f),
					"Stabs fish and food.", "_canPickup", "_canDrag", "_canUse", "_canUseOnObjects", "_canDamage");
				Build.Set(spear, "_damage", 20f);
				Build.Set(spear, "_durabilityPoints", 30f);
				Build.Set(spear, "_attachingAnchor", Node("Tip", spear.transform, new Vector3(0f, 0f, 0.9f)).transform);
				var collect = PlayerKit.AnimationClip("Spear_Collect");
				Build.Set(spear, "_collectAnimationClip", collect);
				PlayerKit.ExtraArmClips.Add(collect);

				var bobber = Item<InteractiveObject_BOBBER>("Bobber", InteractiveObjectType.BASE, InteractiveObjectClassification.NONE, new Vector3(0.05f, 0.05f, 0.05f), "");
				var rod = Item<InteractiveObject_FISHINGROD>("Fishing Rod", InteractiveObjectType.TOOLS_CRUDE_FISHINGROD, InteractiveObjectClassification.Tool, new Vector3(0.04f, 0.04f, 1.5f),
					"Cast, wait for a bite, reel in.", "_canPickup", "_canDrag", "_canUse");
				Build.Set(rod, "_bobberPrefab", bobber.gameObject);

				var fuel = Item<InteractiveObject_FUELCAN>("Fuel Can", InteractiveObjectType.TOOLS_FUELCAN, InteractiveObjectClassification.Tool, new Vector3(0.2f, 0.3f, 0.12f),
					"Fuel for an engine.", "_canPickup", "_canDrag");
				fuel.particles = Node("Pouring", fuel.transform, Vector3.zero).AddComponent<ParticleSystem>();
				Build.Set(fuel, "_durabilityPoints", 50f);

				var labelmaker = Item<InteractiveObject_LABELMAKER>("Labelmaker", InteractiveObjectType.TOOLS_LABEL_MAKER, InteractiveObjectClassification.Awesome, new Vector3(0.1f, 0.05f, 0.15f),
					"Renames things.", "_canPickup", "_canDrag", "_canUseOnObjects", "_invincible");

				Item<InteractiveObject_MODIFIER>("Torch", InteractiveObjectType.TOOLS_TORCH, InteractiveObjectClassification.Awesome, new Vector3(0.05f, 0.05f, 0.2f), "A head torch.", "_canPickup", "_canDrag");
				Item<InteractiveObject_MODIFIER>("Goggles", InteractiveObjectType.TOOLS_GOGGLES, InteractiveObjectClassification.Awesome, new Vector3(0.2f, 0.08f, 0.1f), "See under water.", "_canPickup", "_canDrag");
				Item<InteractiveObject_MODIFIER>("Flippers", InteractiveObjectType.TOOLS_FLIPPERS, InteractiveObjectClassification.Awesome, new Vector3(0.25f, 0.05f, 0.5f), "Swim faster.", "_canPickup", "_canDrag");

				// ---------- lights, optics, diving ----------
				var airTank = Item<InteractiveObject_AIRTANK>("Air Tank", InteractiveObjectType.TOOLS_AIRTANK, InteractiveObjectClassification.Tool, new Vector3(0.15f, 0.5f, 0.15f),
					"A full breath under water, three times.", "_canPickup", "_canDrag", "_canUse", "_canUseUnderwater");
				Build.Set(airTank, "_durabilityPoints", 3f);
				Build.Set(airTank, "_destroyOnEmpty", false);
				Build.Set(airTank, "_emptyAudioClip", PlayerKit.Clip("AirTankEmpty"));

				Item<InteractiveObject_BINOCULARS>("Binoculars", InteractiveObjectType.TOOLS_BINOCULARS, InteractiveObjectClassification.Tool, new Vector3(0.15f, 0.06f, 0.12f),
					"Hold Use to look far.", "_canPickup", "_canDrag", "_canUse");

				var flashlight = Item<InteractiveObject_FLASHLIGHT>("Flashlight", InteractiveObjectType.TOOLS_FLASHLIGHT, InteractiveObjectClassification.Tool, new Vector3(0.05f, 0.05f, 0.2f),
					"Lit while Use is held; the battery runs down.", "_canPickup", "_canDrag", "_canUse", "_canUseUnderwater");
				Node("Beam", flashlight.transform, new Vector3(0f, 0f, 0.1f)).AddComponent<Light>();
				Build.Set(flashlight, "_durabilityPoints", 60f);

				var lantern = Item<InteractiveObject_LANTERN>("Lantern", InteractiveObjectType.TOOLS_LANTERN, InteractiveObjectClassification.Tool, new Vector3(0.2f, 0.35f, 0.2f),
					"Lights up at night; Use switches it.", "_canPickup", "_canDrag", "_canUse", "_isInteractive");
				var lanternLight = Node("Light", lantern.transform, new Vector3(0f, 0.1f, 0f)).AddComponent<Light>();
				var lanternFlame = Node("Flame", lantern.transform, new Vector3(0f, 0.1f, 0f));
				lanternFlame.AddComponent<ParticleSystem>();
				Build.Set(lantern, "_light", lanternLight);
				Build.Set(lantern, "_particles", lanternFlame);

				var flare = Item<InteractiveObject_FLARE>("Flare", InteractiveObjectType.TOOLS_FLARE, InteractiveObjectClassification.Tool, new Vector3(0.05f, 0.05f, 0.3f),
					"Burns for a minute once struck.", "_canPickup", "_canDrag", "_canUse", "_canUseUnderwater");
				var flareLid = Node("Lid", flare.transform, new Vector3(0f, 0f, 0.15f));
				var flareFire = Node("Fire", flare.transform, new Vector3(0f, 0f, 0.15f));
				flareFire.AddComponent<ParticleSystem>();
				flareFire.SetActive(false);
				Build.Set(flare, "_flareLid", flareLid);
				Build.Set(flare, "_particles", flareFire);

				var compass = Item<InteractiveObject_COMPASS>("Compass", InteractiveObjectType.TOOLS_COMPASS, InteractiveObjectClassification.Tool, new Vector3(0.08f, 0.03f, 0.08f),
					"Use marks where you stand; holding it shows the mark.", "_canPickup", "_canDrag", "_canUse");
				Build.Set(compass, "_lid", Node("Lid", compass.transform, new Vector3(0f, 0.015f, -0.04f)).transform);
				Build.Set(compass, "compassPointer", Node("Needle", compass.transform, new Vector3(0f, 0.01f, 0f)).transform);
				var waypoint = Node("Waypoint", compass.transform, Vector3.zero);
				PlayerKit.Renderer(waypoint, "Waypoint");
				waypoint.SetActive(false);
				Build.Set(compass, "_waypoint", waypoint.transform);

				// ---------- shooting ----------
				var arrow = Arrow();
				var speargun = Item<InteractiveObject_SPEARGUN>("Speargun", InteractiveObjectType.TOOLS_SPEAR_GUN, InteractiveObjectClassification.Tool, new Vector3(0.08f, 0.12f, 0.9f),
					"Shoots its spear; pick the spear up to shoot again.", "_canPickup", "_canDrag", "_canUse", "_canUseOnObjects", "_canUseUnderwater", "_invincible");
				Build.Set(speargun, "_spearArrowPrefab", arrow.gameObject);
				Build.Set(speargun, "visualArrowRenderer", PlayerKit.Renderer(Node("Loaded Spear", speargun.transform, new Vector3(0f, 0.04f, 0.1f)), "Speargun Arrow"));

				var flareGun = Item<InteractiveObject_FLAREGUN>("Flare Gun", InteractiveObjectType.TOOLS_GUN, InteractiveObjectClassification.Tool, new Vector3(0.05f, 0.15f, 0.25f),
					"Two flares to fire into the sky.", "_canPickup", "_canDrag", "_canUse");
				Build.Set(flareGun, "_durabilityPoints", 2f);
				Build.Set(flareGun, "_barrel", Node("Barrel", flareGun.transform, new Vector3(0f, 0.05f, 0.05f)).transform);
				Build.Set(flareGun, "_flareProjectile", FlareProjectile());
				Build.Set(flareGun, "_emptyClip", PlayerKit.Clip("FlareGunEmpty"));

				// ---------- the raft's paddle ----------
				var paddle = Item<InteractiveObject_PADDLE>("Paddle", InteractiveObjectType.TOOLS_PADDLE, InteractiveObjectClassification.Tool, new Vector3(0.15f, 0.04f, 1.5f),
					"Stand on a raft, look down and paddle.", "_canPickup", "_canDrag", "_canUse");
				Build.Set(paddle, "_paddleForce", 20f);

				// ---------- recipe results and structures ----------
				Campfire();
				FishTrap();
				var raft = Raft();
				Foundation(raft);
				Door();
				Support();
				Wall();
				Roof();
				Steps();
				Floater();
				RaftSupport();
				Bed();
				BoatEngine();
				Container("Locker", false);
				Container("Locked Hardcase", true);

				// ---------- the intro's tutorial items ----------
				var ingredients = Item<InteractiveObject_COCKTAILINGREDIENTS>("Cocktail Items", InteractiveObjectType.TUTORIAL_ITEMS, InteractiveObjectClassification.Craftable,
					new Vector3(0.6f, 1.2f, 0.6f), "Everything for a cocktail.", "_isCraftable");
				Trigger(ingredients, 0.4f);
				var cocktail = Item<InteractiveObject_COCKTAIL>("Cocktail", InteractiveObjectType.TUTORIAL_COCKTAIL, InteractiveObjectClassification.Food, new Vector3(0.1f, 0.2f, 0.1f),
					"A flaming cocktail.");
				var flame = Node("Flame", cocktail.transform, new Vector3(0f, 0.12f, 0f));
				flame.AddComponent<ParticleSystem>();
				flame.SetActive(false);
				Build.Set(cocktail, "flamingCocktail", flame);
				Build.Set(cocktail, "_craftedAudioClip", PlayerKit.Clip("CocktailCrafted"));
			}

			// The speargun's spear in flight: it checks a physics step ahead for what it hits, and its line runs back to the gun.
			InteractiveObject_SPEARGUNARROW Arrow()
			{
				var go = PlayerKit.Node("Speargun Arrow", _parent);
				go.AddComponent<Rigidbody>().mass = 0.3f;
				// Its collider is the tip: the spear checks what it hits a physics step ahead of its middle.
				go.AddComponent<BoxCollider>().size = new Vector3(0.03f, 0.03f, 0.1f);
				go.AddComponent<LineRenderer>().sharedMaterial = PlayerKit.Material("Speargun Line");
				var arrow = go.AddComponent<InteractiveObject_SPEARGUNARROW>();
				Build.Set(arrow, "_displayName", "Speargun Arrow");
				Build.Set(arrow, "_typeId", InteractiveObjectType.TOOLS_ARROW.ToString());
				Build.Set(arrow, "_type", InteractiveObjectType.TOOLS_ARROW);
				Build.Set(arrow, "_classification", InteractiveObjectClassification.Tool);
				Build.Set(arrow, "_description", "Pick it up to load the speargun again.");
				Build.Set(arrow, "_isInteractive", true);
				Build.Set(arrow, "_canDamage", true);
				Build.Set(arrow, "_damage", 25f);
				Build.Set(arrow, "_attachingAnchor", Node("Tip", go.transform, new Vector3(0f, 0f, 0.4f)).transform);
				Build.Set(arrow, "_layerMask", PlayerKit.Mask(Layers.TERRAIN, Layers.TERRAIN_OBJECTS, Layers.INTERACTIVE_OBJECTS, Layers.INTERACTIVE_ANIMALS,
					Layers.INTERACTIVE_ANIMALS_COLLISION, Layers.INTERACTIVE_TREES, Layers.CONSTRUCTION_OBJECTS));
				go.layer = Layers.INTERACTIVE_OBJECTS;
				Prefabs["Speargun Arrow"] = go;
				return arrow;
			}

			// The flare gun's shot: a body with a smoke trail and the burst it shows high up.
			GameObject FlareProjectile()
			{
				var go = PlayerKit.Node("Flare Projectile", _parent);
				go.AddComponent<Rigidbody>().mass = 0.1f;
				var projectile = go.AddComponent<FlareGunProjectile>();
				var burst = Node("Burst", go.transform, Vector3.zero);
				burst.AddComponent<ParticleSystem>();
				burst.AddComponent<Light>();
				burst.SetActive(false);
				var trail = Node("Smoke Trail", go.transform, Vector3.zero);
				trail.AddComponent<ParticleSystem>();
				Build.Set(projectile, "_explosion", burst);
				Build.Set(projectile, "_smokeTrail", trail);
				Prefabs["Flare Projectile"] = go;
				return go;
			}

			InteractiveObject_LIGHTER Lighter(string name)
			{
				var lighter = Item<InteractiveObject_LIGHTER>(name, InteractiveObjectType.TOOLS_LIGHTER, InteractiveObjectClassification.Tool, new Vector3(0.06f, 0.1f, 0.06f),
					"Lights fires.", "_canPickup", "_canDrag", "_canUse", "_canUseOnObjects", "_invincible");
				var flame = Node("Flame", lighter.transform, new Vector3(0f, 0.06f, 0f));
				var flameLight = flame.AddComponent<Light>();
				flameLight.enabled = false;
				var particles = flame.AddComponent<ParticleSystem>();
				flame.SetActive(false);
				Build.Set(lighter, "_lid", Node("Lid", lighter.transform, new Vector3(0f, 0.04f, 0f)).transform);
				Build.Set(lighter, "_particles", particles);
				Build.Set(lighter, "_light", flameLight);
				Build.Set(lighter, "_openSound", PlayerKit.Clip("LighterOpen"));
				Build.Set(lighter, "_closeSound", PlayerKit.Clip("LighterClose"));
				Build.Set(lighter, "_heatPerSecond", 1f);
				return lighter;
			}

			void Campfire()
			{
				var fire = Item<ConstructionObject_CAMPFIRE>("Campfire", InteractiveObjectType.CRAFTING_FIRE, InteractiveObjectClassification.Craftable, new Vector3(0.8f, 0.4f, 0.8f),
					"Light it with a lighter; food in its fire cooks.", "_isInteractive", "_isCraftable", "_isGrounded");
				var t = fire.transform;
				Trigger(fire, 0.5f);
				var burning = Node("BurningTrigger", t, new Vector3(0f, 0.3f, 0f));
				var burningSphere = burning.AddComponent<SphereCollider>();
				burningSphere.isTrigger = true;
				burningSphere.radius = 0.6f;
				burning.AddComponent<BurningTrigger>();
				var sticks = new Transform[3];
				for (int i = 0; i < 3; i++) sticks[i] = Node("Stick" + (i + 1), t, new Vector3(0.2f * (i - 1), 0f, 0f)).transform;
				var flames = Node("Flames", t, new Vector3(0f, 0.2f, 0f)).AddComponent<ParticleSystem>();
				var light = Node("Light", t, new Vector3(0f, 0.5f, 0f));
				light.AddComponent<Light>();
				light.SetActive(false);
				var cookingAudio = Node("Cooking Audio", t, Vector3.zero).AddComponent<AudioSource>();
				cookingAudio.clip = PlayerKit.Clip("Sizzle");
				cookingAudio.loop = true;
				var pit = Node("Fire Pit", t, Vector3.zero);
				pit.SetActive(false);
				var spit = Node("Spit", t, new Vector3(0f, 0.6f, 0f));
				spit.SetActive(false);
				fire.GetComponent<AudioSource>().clip = PlayerKit.Clip("Fire");
				fire.GetComponent<AudioSource>().loop = true;
				Build.Set(fire, "_attachingAnchor", Node("Spit Anchor", t, new Vector3(0f, 0.6f, 0f)).transform);
				Build.Set(fire, "_modifiedStructure0", pit);
				Build.Set(fire, "_modifiedStructure1", spit);
				Build.Set(fire, "_sticksTransforms", sticks);
				Build.Set(fire, "_particles", flames);
				Build.Set(fire, "_light", light);
				Build.Set(fire, "_cookingAudioSource", cookingAudio);
			}

			// It has no placing rule of its own: it can go wherever it is put.
			void FishTrap()
			{
				var trap = Item<InteractiveObject_FISHTRAP>("Fish Trap", InteractiveObjectType.BUILDING_TRAP_FISH, InteractiveObjectClassification.Craftable, new Vector3(0.8f, 0.5f, 0.8f),
					"Bait it with food and leave it in the water.", "_isInteractive", "_canDrag", "_isCraftable", "_canPlace");
				Trigger(trap, 0.5f);
				Build.Set(trap, "_foodPlacementPos", Node("Bait", trap.transform, new Vector3(0f, 0.1f, 0f)).transform);
			}

			GameObject Raft()
			{
				var raft = Item<ConstructionObject_RAFT>("Raft", InteractiveObjectType.BUILDING_FOUNDATION_RAFT, InteractiveObjectClassification.Craftable, new Vector3(2.4f, 0.3f, 2.4f),
					"Floats.", "_isBuildable");
				raft.gameObject.AddComponent<MovingPlatform>();
				// It floats a little proud of the water (Buoyancy settles it about a tenth under) and its drag calms the bobbing.
				raft.rigidbody.drag = 2f;
				raft.rigidbody.angularDrag = 2f;
				Build.Set(raft.gameObject.AddComponent<Buoyancy>(), "_upwardAcceleration", 100f);
				Trigger(raft, 1.2f);
				// One snapping trigger per side: rafts join there, and a boat engine snaps to one (tag FoundationSnapping).
				var sides = new[] { new Vector3(0f, 0f, 1.2f), new Vector3(1.2f, 0f, 0f), new Vector3(0f, 0f, -1.2f), new Vector3(-1.2f, 0f, 0f) };
				var triggers = new FoundationTrigger_RAFT[sides.Length];
				for (int i = 0; i < sides.Length; i++)
				{
					var side = TriggerBox("FoundationTrigger" + (i + 1), raft.transform, sides[i], new Vector3(0.4f, 0.3f, 0.4f));
					side.tag = "FoundationSnapping";
					triggers[i] = side.AddComponent<FoundationTrigger_RAFT>();
				}
				Build.Set(raft, "_raftFoundationTriggers", triggers);
				// Its boarding ladder on the right side (+x): from the water W climbs over the edge onto it.
				IslandParts.Ladder(Node("Boarding Ladder", raft.transform, new Vector3(1.55f, -0.15f, 0f)), new Vector3(0.7f, 0.9f, 1f), raft);
				return raft.gameObject;
			}

			void Foundation(GameObject raft)
			{
				var foundation = Item<ConstructionObject_FOUNDATION>("Foundation", InteractiveObjectType.BUILDING_FOUNDATION, InteractiveObjectClassification.Craftable, new Vector3(2.4f, 0.3f, 2.4f),
					"Build on it; over deep water it becomes a raft.", "_isBuildable");
				Trigger(foundation, 1.2f);
				var mesh = new Mesh { name = "Foundation" };
				foundation.GetComponent<MeshFilter>().mesh = mesh;
				Build.Set(foundation, "_raftPrefab", raft);
				Build.Set(foundation, "_multistoryFoundationPrefab", foundation.gameObject);
				Build.Set(foundation, "_foundationMeshFilter", foundation.GetComponent<MeshFilter>());
				Build.Set(foundation, "_raftMesh", new Mesh { name = "Raft" });
				Build.Set(foundation, "_floorMesh", new Mesh { name = "Floor" });
				// Snapping points: a neighbour or steps on each side (0.1 apart, so their boxes don't touch), the roof (or a floor)
				// over the supports, and a support on each corner of the top.
				var points = new[] { new Vector3(0f, 0f, 2.5f), new Vector3(2.5f, 0f, 0f), new Vector3(0f, 0f, -2.5f), new Vector3(-2.5f, 0f, 0f), new Vector3(0f, 2.55f, 0f) };
				var foundationTriggers = new FoundationTrigger[points.Length];
				for (int i = 0; i < points.Length; i++)
				{
					var point = TriggerBox("FoundationTrigger" + (i + 1), foundation.transform, points[i], i < 4 ? Vector3.one * 0.5f : new Vector3(2f, 0.3f, 2f));
					point.layer = Layers.CONSTRUCTION_TRIGGER;
					foundationTriggers[i] = point.AddComponent<FoundationTrigger>();
				}
				foundationTriggers[4].IsRoofLevel = true;
				var supportTriggers = new SupportTrigger[4];
				for (int i = 0; i < 4; i++)
				{
					var corner = Corner("SupportTrigger", foundation.transform, i);
					corner.tag = "SupportSnapping";
					corner.layer = Layers.CONSTRUCTION_TRIGGER_SUPPORT;
					supportTriggers[i] = corner.AddComponent<SupportTrigger>();
				}
				Build.Set(foundation, "_foundationTriggers", foundationTriggers);
				Build.Set(foundation, "_supportTriggers", supportTriggers);
			}

			// A trigger box child (the snapping points building pieces look for).
			GameObject TriggerBox(string name, Transform parent, Vector3 position, Vector3 size)
			{
				var go = Node(name, parent, position);
				var box = go.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = size;
				return go;
			}

			// The ith of the four snapping points on the corners of a piece's top (for a support or a raft support).
			GameObject Corner(string name, Transform piece, int i)
			{
				return TriggerBox(name + (i + 1), piece, new Vector3(i < 2 ? -1f : 1f, 0.15f, i % 2 == 0 ? -1f : 1f), Vector3.one * 0.4f);
			}

			// A wall's (or door's) trigger that finds the two supports it goes between by their WallSnapping boxes.
			void WallTrigger(Transform wall)
			{
				TriggerBox("BuildingTrigger", wall, Vector3.zero, new Vector3(2.4f, 2.4f, 1f)).AddComponent<BuildingTrigger_WALL>();
			}

			// A post on a foundation's corner, its pivot at its foot.
			void Support()
			{
				var support = Item<ConstructionObject_SUPPORT>("Support", InteractiveObjectType.BUILDING_FOUNDATION_SUPPORT, InteractiveObjectClassification.Craftable,
					new Vector3(0.2f, 2.4f, 0.2f), "Stands on a foundation's corner; walls, a door and a roof go between supports.", "_isBuildable");
				support.GetComponent<BoxCollider>().center = new Vector3(0f, 1.2f, 0f);
				// Its trigger and a wall's are small, so a foundation snapped beside them doesn't collide with them.
				Trigger(support, 0.2f);
				var snapping = TriggerBox("WallSnapping", support.transform, new Vector3(0f, 1.2f, 0f), Vector3.one * 0.3f);
				snapping.tag = "WallSnapping";
				snapping.layer = Layers.IGNORE_RAYCAST;
			}

			void Wall()
			{
				var wall = Item<ConstructionObject_WALL>("Wall", InteractiveObjectType.BUILDING_FOUNDATION_WALL, InteractiveObjectClassification.Craftable, new Vector3(2f, 2.4f, 0.1f),
					"Fits between two supports.", "_isBuildable");
				Trigger(wall, 0.2f);
				WallTrigger(wall.transform);
			}

			void Roof()
			{
				var roof = Item<ConstructionObject_ROOF>("Roof", InteractiveObjectType.BUILDING_FOUNDATION_ROOF, InteractiveObjectClassification.Craftable, new Vector3(1.96f, 0.25f, 1.96f),
					"Goes over a foundation with four supports.", "_isBuildable");
				roof.GetComponent<BoxCollider>().center = new Vector3(0f, 0.125f, 0f);
				Trigger(roof, 1f);
			}

			// Steps lead up onto a foundation from one of its sides.
			void Steps()
			{
				var steps = Item<ConstructionObject_STEPS>("Steps", InteractiveObjectType.BUILDING_FOUNDATION_LADDER, InteractiveObjectClassification.Craftable, new Vector3(1.2f, 0.3f, 1.2f),
					"Lead up onto a foundation.", "_isBuildable");
				Trigger(steps, 0.6f);
				Build.Set(steps, "_foundationMeshFilter", steps.GetComponent<MeshFilter>());
				Build.Set(steps, "_multistoryFoundationPrefab", steps.gameObject);
				Build.Set(steps, "_compoundCollider", steps.GetComponent<BoxCollider>());
			}

			// A floater of the new raft (its hull collider on a child), with a raft support point on each corner.
			void Floater()
			{
				var floater = Item<CO_NewRaft>("Floater", InteractiveObjectType.BUILDING_FOUNDATION_RAFT, InteractiveObjectClassification.Craftable, Vector3.zero,
					"Floats; raft supports go on its corners.", "_isBuildable");
				floater.rigidbody.drag = 2f;
				floater.rigidbody.angularDrag = 2f;
				var hull = Node("Hull", floater.transform, Vector3.zero);
				hull.layer = Layers.CONSTRUCTION_OBJECTS;
				var hullBox = hull.AddComponent<BoxCollider>();
				hullBox.size = new Vector3(2.4f, 0.3f, 2.4f);
				var buoyancy = floater.gameObject.AddComponent<RaftBuoyancy>();
				Build.Set(buoyancy, "_colliders", new List<Collider> { hullBox });
				Build.Set(buoyancy, "_upwardAcceleration", 100f);
				Build.Set(floater, "_raftCollider", hullBox);
				Trigger(floater, 1.2f);
				for (int i = 0; i < 4; i++)
					Corner("RaftSupportPoint", floater.transform, i).AddComponent<Trigger_RaftSupport>().Raft = floater;
			}

			// A raft support: a post (on a child, so the support points see it while it is placed) on a floater's corner.
			void RaftSupport()
			{
				var support = Item<CO_RaftSupport>("Raft Support", InteractiveObjectType.BUILDING_FOUNDATION_SUPPORT, InteractiveObjectClassification.Craftable, Vector3.zero,
					"Stands on a floater's corner.", "_isBuildable");
				var post = Node("Post", support.transform, new Vector3(0f, 0.6f, 0f));
				post.layer = Layers.CONSTRUCTION_OBJECTS;
				post.AddComponent<BoxCollider>().size = new Vector3(0.2f, 1.2f, 0.2f);
				Trigger(support, 0.4f);
			}

			void Door()
			{
				// The door's colliders are on its leaf and frame.
				var door = Item<ConstructionObject_DOOR>("Door", InteractiveObjectType.BUILDING_FOUNDATION_DOOR, InteractiveObjectClassification.Craftable, Vector3.zero,
					"Swings open and shut.", "_isInteractive", "_isBuildable");
				door.rigidbody.isKinematic = true;
				var leaf = Node("Door Leaf", door.transform, Vector3.zero);
				leaf.layer = Layers.CONSTRUCTION_OBJECTS;
				var leafCollider = leaf.AddComponent<BoxCollider>();
				leafCollider.size = new Vector3(1f, 2f, 0.06f);
				var frame = Node("Door Frame", door.transform, Vector3.zero);
				frame.layer = Layers.CONSTRUCTION_OBJECTS;
				frame.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.1f, 0.1f);
				Trigger(door, 0.6f);
				WallTrigger(door.transform);
				Build.Set(door, "_doorTransform", leaf.transform);
				Build.Set(door, "_doorCollider", leafCollider);
				Build.Set(door, "_doorFrameTransform", frame.transform);
				Build.Set(door, "_openSound", PlayerKit.Clip("DoorOpen"));
				Build.Set(door, "_closeSound", PlayerKit.Clip("DoorClose"));
			}

			void Bed()
			{
				var bed = Item<ConstructionObject_BED>("Bed", InteractiveObjectType.BASE, InteractiveObjectClassification.Craftable, new Vector3(1f, 0.4f, 2f),
					"Sleep through the night.", "_isInteractive");
				bed.rigidbody.isKinematic = true;
				Trigger(bed, 1f);
			}

			void BoatEngine()
			{
				var engine = Item<ConstructionObject_BOATENGINE>("Boat Engine", InteractiveObjectType.BUILDING_ENGINE, InteractiveObjectClassification.Tool, new Vector3(0.4f, 0.8f, 0.4f),
					"Start it on a raft; steer with the movement keys.", "_isInteractive", "_isBuildable");
				engine.gameObject.AddComponent<FixedJoint>();
				Trigger(engine, 0.4f);
				var model = Node("Engine Model", engine.transform, Vector3.zero);
				Build.Set(engine, "_engineModel", model.transform);
				Build.Set(engine, "_boatWake", Node("Wake", engine.transform, new Vector3(0f, -0.6f, -0.3f)).AddComponent<ParticleSystem>());
				Build.Set(engine, "_fuelGage", Node("Fuel Gauge", engine.transform, new Vector3(0f, 0.3f, 0.2f)).transform);
				Build.Set(engine, "_propeller", Node("Propeller", model.transform, new Vector3(0f, -0.7f, -0.3f)).transform);
				Build.Set(engine, "_durabilityPoints", 100f);
				Build.Set(engine, "engineStart", PlayerKit.Clip("EngineStart"));
				Build.Set(engine, "engineOff", PlayerKit.Clip("EngineOff"));
				Build.Set(engine, "engineFail", PlayerKit.Clip("EngineFail"));
				engine.GetComponent<AudioSource>().clip = PlayerKit.Clip("EngineRunning");
			}

			void Container(string name, bool locked)
			{
				var container = Item<InteractiveObject_CONTAINER>(name, InteractiveObjectType.CONTAINER, InteractiveObjectClassification.NONE, new Vector3(0.8f, 0.6f, 0.5f),
					"Open it to see what is inside.", "_isInteractive", "_isContainer");
				container.rigidbody.isKinematic = true;
				var door = Node("ContainerDoor", container.transform, new Vector3(0f, 0.3f, 0.25f));
				PlayerKit.Renderer(door, name + " Door");
				var trigger = TriggerBox("ContainerTrigger", container.transform, Vector3.zero, new Vector3(0.7f, 0.5f, 0.4f));
				var containerTrigger = trigger.AddComponent<ContainerTrigger>();
				var loot = container.gameObject.AddComponent<LootContainer>();
				var kind = locked ? LootContainerManager.Containers.Hardcase : LootContainerManager.Containers.Locker_Small;
				var slots = new LootContainer.Slot[2];
				for (int i = 0; i < slots.Length; i++)
					slots[i] = new LootContainer.Slot { slotType = kind, slotPosition = Node("Slot" + (i + 1), container.transform, new Vector3(-0.2f + 0.4f * i, 0.1f, 0f)).transform };
				Build.Set(loot, "_slots", slots);
				Build.Set(container, "_door", door.transform);
				Build.Set(container, "_objectSpawner", loot);
				Build.Set(container, "_containerTrigger", containerTrigger);
				Build.Set(container, "_isLocked", locked);
				Build.Set(container, "_keyName", locked ? "Hardcase Key" : "");
				Build.Set(container, "_openSound", PlayerKit.Clip("ContainerOpen"));
				Build.Set(container, "_closeSound", PlayerKit.Clip("ContainerClose"));
				Build.Set(container, "_lockedSound", PlayerKit.Clip("ContainerLocked"));
				Build.Set(container, "_unlockSound", PlayerKit.Clip("ContainerUnlock"));
			}
		}
	}
}
