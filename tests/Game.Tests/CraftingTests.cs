// Jobs 18 and 19 of shared/JOBS.md: crafting from the recipe files by holding Use on touching materials, and building with
// the hammer in hand: placing, snapping, confirming and cancelling. Keys, clicks and the mouse as a player gives them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CraftingTests
	{
		static PlayerCrafting Crafting { get { return PlayerCrafting.Instance; } }

		static T Field<T>(object target, string field) { return (T)Build.Get(target, field); }

		// Materials lying side by side a little ahead of the player (their construction triggers touch), from his left.
		static List<InteractiveObject> Materials(float right, params string[] prefabs)
		{
			var items = new List<InteractiveObject>();
			for (int i = 0; i < prefabs.Length; i++) items.Add(Survivor.Spawn(prefabs[i], Survivor.Ahead(1.6f, right + 0.3f * i)));
			TestGame.Run(0.5f);
			return items;
		}

		// Looks at a material and holds Use on it until the recipes open; the names of the recipes offered.
		internal static List<string> HoldUseOn(InteractiveObject material)
		{
			Survivor.LookAt(material.transform.position);
			Survivor.Hold(KeyCode.Mouse0, 0.4f);
			return Options().Select(o => o.ConstructionCombination.Name).ToList();
		}

		static ConstructionPopupOption[] Options() { return Object.FindObjectsOfType<ConstructionPopupOption>(); }

		internal static void Choose(string recipe)
		{
			var option = Options().First(o => o.ConstructionCombination.Name == recipe);
			UICamera.Hover(option.gameObject);
			TestGame.Frame();
			UICamera.Click(option.gameObject);
			TestGame.Frame();
		}

		static T Placing<T>() where T : ConstructionObject { return Object.FindObjectsOfType<T>().Single(o => o.IsPlacing); }

		static bool Gone(InteractiveObject io) { return io == null; }

		static string LastBuildSound { get { var clip = Field<AudioSource>(AudioManager.Instance, "_filteredAudio").lastOneShot; return clip != null ? clip.name : null; } }

		// ---- Job 18: craft ----

		[Fact]
		public void HoldingUseOnMaterialsOffersTheirRecipesAndChoosingOneBuildsItFromThem()
		{
			Survivor.OnLand();
			var sticks = Materials(-0.45f, "Stick", "Stick", "Stick", "Stick");
			int campfires = Object.FindObjectsOfType<ConstructionObject_CAMPFIRE>().Length;

			// Four sticks: the campfire (three sticks) is offered; the spear and the fish trap want rope.
			Assert.Equal(new[] { "Campfire" }, HoldUseOn(sticks[1]));
			Assert.True(TestGame.Find("Construction UI/Popup/Menu").activeSelf);
			Assert.True(Field<UILabel>(ConstructionPopupMenu.Instance, "_craftUILabel").enabled);
			Assert.False(Field<UILabel>(ConstructionPopupMenu.Instance, "_buildUILabel").enabled);
			Assert.True(Survivor.Player.IsBusy);

			// Hovering it lists what it takes.
			var option = Options().Single();
			UICamera.Hover(option.gameObject);
			TestGame.Frame();
			Assert.Equal("Campfire", Field<UILabel>(ConstructionMaterialMenu.Instance, "_headerUILabel").text);
			Assert.Equal(new[] { "3 Stick" }, Object.FindObjectsOfType<ConstructionMaterialOption>()
				.Select(m => Field<UILabel>(m, "_materialUILabel").text).ToArray());

			Choose("Campfire");
			Assert.False(TestGame.Find("Construction UI/Popup/Menu").activeSelf);
			var campfire = Placing<ConstructionObject_CAMPFIRE>();
			// Three sticks are set aside; the fourth stays.
			Assert.Equal(3, sticks.Count(s => !s.gameObject.activeSelf));
			var spare = sticks.Single(s => s.gameObject.activeSelf);

			// It follows the view over the ground; Use sets it down.
			Survivor.Turn(-35f, 35f);
			Assert.True(campfire.CanPlace);
			Survivor.Press(KeyCode.Mouse0);
			TestGame.Frame();
			Assert.False(campfire.IsPlacing);
			Assert.Equal(Layers.CONSTRUCTION_OBJECTS, campfire.gameObject.layer);
			Assert.Equal("BuildConfirmation", LastBuildSound);
			Assert.Equal(3, sticks.Count(Gone));
			Assert.False(Gone(spare));
			// Built once.
			Assert.Equal(campfires + 1, Object.FindObjectsOfType<ConstructionObject_CAMPFIRE>().Length);
			Assert.False(Survivor.Player.IsBusy);
		}

		[Fact]
		public void RecipesWantAllTheirMaterialsAndCancellingAPlacementGivesThemBack()
		{
			TestGame.Island(Survivor.LandSeed);
			// The island's stick, rope, stick (on end and flat): only the crude spear; it is made at once from exactly those three.
			var spearMaterials = new[] { "Stick 2.1", "Rope 2.2", "Stick 2.3" }.Select(ItemTests.Placed<InteractiveObject>).ToList();
			var trapMaterials = new[] { "Rope 3.1", "Stick 3.2", "Rope 3.3" }.Select(ItemTests.Placed<InteractiveObject>).ToList();
			var spears = Object.FindObjectsOfType<InteractiveObject_SPEAR>();
			var middle = spearMaterials[1].transform.position;
			Assert.Equal(new[] { "Crude Spear" }, HoldUseOn(spearMaterials[1]));
			Choose("Crude Spear");
			TestGame.Frame();
			Assert.All(spearMaterials, m => Assert.True(Gone(m)));
			// It comes up where the materials lay.
			var spear = Object.FindObjectsOfType<InteractiveObject_SPEAR>().Except(spears).Single();
			Assert.True(Vector3.Distance(middle, spear.transform.position) < 0.5f);
			Assert.DoesNotContain(trapMaterials, Gone);

			// Rope, stick, rope: only the fish trap, placed by hand; the Drag key cancels and the materials come back, touching
			// each other, so the fish trap can be made of them again, and put down.
			Assert.Equal(new[] { "Fish Trap" }, HoldUseOn(trapMaterials[1]));
			Choose("Fish Trap");
			var trap = Placing<InteractiveObject_FISHTRAP>();
			Assert.All(trapMaterials, m => Assert.False(m.gameObject.activeSelf));
			Survivor.Press(KeyCode.Mouse1);
			TestGame.Frame();
			Assert.True(Gone(trap));
			Assert.All(trapMaterials, m => Assert.True(m.gameObject.activeSelf));
			Assert.All(trapMaterials, m => Assert.False(m.rigidbody.isKinematic));
			Assert.Equal("BuildCancellation", LastBuildSound);
			Assert.False(Survivor.Player.IsBusy);
			TestGame.Run(1f);
			Assert.Equal(new[] { "Fish Trap" }, HoldUseOn(trapMaterials[0]));
			Choose("Fish Trap");
			trap = Placing<InteractiveObject_FISHTRAP>();
			Survivor.Turn(-60f, 35f);
			Survivor.Press(KeyCode.Mouse0);
			TestGame.Frame();
			Assert.False(trap.IsPlacing);
			Assert.All(trapMaterials, m => Assert.True(Gone(m)));
		}

		[Fact]
		public void ARecipeFileWithABrokenEntryLoadsTheRest()
		{
			Survivor.OnLand();
			var load = typeof(PlayerCrafting).GetMethod("LoadConstructionCombinationsFromFile", BindingFlags.Instance | BindingFlags.NonPublic);
			string path = Path.Combine(TestGame.DataFolder, "Recipes.json");
			System.Func<string, List<ConstructionCombination>> read = text =>
			{
				File.WriteAllText(path, text);
				var args = new object[] { path, null };
				load.Invoke(Crafting, args);
				return (List<ConstructionCombination>)args[1];
			};
			System.Func<string, string, string, string> entry = (name, placeable, prefab) =>
				"\"" + name + "\": { \"name\": \"" + name + "\", \"prefabAssetName\": \"" + prefab + "\", \"isPlaceable\": " + placeable +
				", \"isExtension\": false, \"isModifier\": false, \"isNotified\": false, \"materials\": { \"[0]Material\": \"CRAFTING_STICK\" } }";

			// The shipped files load every recipe, each with its result.
			Assert.True(Crafting.enabled);
			Assert.Equal(new[] { "Campfire", "Crude Spear", "Fish Trap", "Fire Pit", "Spit", "Cocktail" },
				Field<List<ConstructionCombination>>(Crafting, "_craftingCombinations").Select(c => c.Name).ToArray());
			Assert.Equal(new[] { "Foundation", "Door", "Support", "Wall", "Roof", "Steps", "Floater", "Raft Support" },
				Field<List<ConstructionCombination>>(Crafting, "_buildingCombinations").Select(c => c.Name).ToArray());
			Assert.All(Field<List<ConstructionCombination>>(Crafting, "_craftingCombinations"), c => Assert.Equal(c.IsModifier, c.Prefab == null));

			// A recipe whose result isn't among the resources is dropped; the others stay.
			var recipes = read("{ " + entry("A", "false", "Prefabs/StrandedObjects/Crafting/Campfire.prefab") + ", " + entry("B", "false", "Prefabs/Nowhere.prefab") + " }");
			Assert.Equal(new[] { "A" }, recipes.Select(c => c.Name).ToArray());
			Assert.True(Crafting.enabled);

			// Text that isn't JSON gives no recipes, without an exception.
			Assert.Empty(read("{ \"A\": { \"name\": "));

			// An entry with a value of the wrong kind is refused; the entries after it still load (and crafting is switched
			// off, as the loader's message says).
			recipes = read("{ " + entry("A", "false", "Prefabs/StrandedObjects/Crafting/Campfire.prefab") + ", " +
				entry("Broken", "\"yes\"", "Prefabs/StrandedObjects/Crafting/Campfire.prefab") + ", " +
				entry("C", "true", "Prefabs/StrandedObjects/Crafting/Fish Trap.prefab") + " }");
			Assert.Equal(new[] { "A", "C" }, recipes.Select(c => c.Name).ToArray());
			Assert.False(Crafting.enabled);
		}

		// ---- Job 19: build ----

		[Fact]
		public void TheHammerTurnsCraftingIntoBuildingAndAFoundationGoesDownWhereItFits()
		{
			Survivor.OnLand();
			var hammer = Survivor.Spawn("Hammer", Survivor.Ahead(2f, 2f));
			var materials = Materials(-0.3f, "Stick", "Rope", "Stick");
			Assert.Equal(new[] { "Crude Spear" }, HoldUseOn(materials[1]));
			// A press on empty space (over no widget) closes the menu.
			UICamera.Hover(null);
			Survivor.Press(KeyCode.Mouse0);
			Assert.False(TestGame.Find("Construction UI/Popup/Menu").activeSelf);
			TestGame.Frame();

			PlayerInventory.Instance.PickupObject(hammer);
			TestGame.Frame();
			Assert.Same(hammer, PlayerInventory.Instance.HoldingObject);
			Assert.Equal(PlayerCrafting.CraftingState.Building, Crafting.State);
			Assert.All(materials, m => Assert.Equal("Buildable", m.tag));

			// The same materials now offer what can be built with them, under BUILD.
			Assert.Equal(new[] { "Foundation", "Floater" }, HoldUseOn(materials[1]));
			Assert.True(Field<UILabel>(ConstructionPopupMenu.Instance, "_buildUILabel").enabled);
			Choose("Foundation");
			var foundation = Placing<ConstructionObject_FOUNDATION>();

			// Over the player himself it can't go: shown red, and Use does not set it down.
			Survivor.Turn(0f, 70f);
			Assert.False(foundation.CanPlace);
			Assert.Equal(Color.red.linear, Crafting.PlacingObjectMaterial.GetColor("_HighlightColor"));
			Survivor.Press(KeyCode.Mouse0);
			TestGame.Frame();
			Assert.True(foundation.IsPlacing);
			Assert.All(materials, m => Assert.False(Gone(m)));

			// Further out on flat ground it fits.
			Survivor.Turn(0f, 30f);
			Assert.True(foundation.CanPlace);
			Assert.Equal(Crafting.BuildingHighlightColor.linear, Crafting.PlacingObjectMaterial.GetColor("_HighlightColor"));
			Survivor.Press(KeyCode.Mouse0);
			TestGame.Frame();
			Assert.False(foundation.IsPlacing);
			Assert.True(foundation.rigidbody.isKinematic);
			Assert.Equal(Layers.CONSTRUCTION_OBJECTS, foundation.gameObject.layer);
			Assert.All(materials, m => Assert.True(Gone(m)));
			// Building wears the hammer.
			Assert.Equal(hammer.OriginalDurabilityPoints - 1f, hammer.DurabilityPoints);

			// Putting the hammer away is crafting again.
			Survivor.Press(KeyCode.Alpha2);
			Assert.Null(PlayerInventory.Instance.HoldingObject);
			Assert.Equal(PlayerCrafting.CraftingState.Crafting, Crafting.State);
		}

		// The hammer, taken in hand: building.
		static void HoldHammer()
		{
			var hammer = Survivor.Spawn("Hammer", Survivor.Ahead(2f, 2f));
			TestGame.Frame();
			PlayerInventory.Instance.PickupObject(hammer);
		}

		// A foundation of the scene's prefab as it stands once placed, at a spot, turned to a heading.
		static ConstructionObject_FOUNDATION PlacedFoundation(Vector3 at, float heading)
		{
			var foundation = (ConstructionObject_FOUNDATION)Survivor.Spawn("Foundation", at);
			foundation.rigidbody.isKinematic = true;
			foundation.transform.rotation = Quaternion.Euler(0f, heading, 0f);
			TestGame.Frame();
			return foundation;
		}

		// Builds a piece: Use held on a material, the recipe chosen, (a step back to a spot,) the view on where it goes, Use
		// to set it down there.
		static T Put<T>(string recipe, InteractiveObject material, Vector3 at, Vector3? stand = null) where T : ConstructionObject
		{
			Assert.Contains(recipe, HoldUseOn(material));
			Choose(recipe);
			var piece = Placing<T>();
			if (stand.HasValue) Survivor.StandAt(stand.Value);
			Survivor.LookAt(at);
			Assert.True(piece.CanPlace);
			Survivor.Press(KeyCode.Mouse0);
			TestGame.Run(0.2f);
			Assert.False(piece.IsPlacing);
			return piece;
		}

		[Fact]
		public void AFoundationSnapsToItsNeighboursTriggerAndStepsToAnother()
		{
			Survivor.OnLand();
			HoldHammer();
			// A foundation ahead to the right, turned round: its side triggers (the scene's) are straight ahead and to the right.
			var neighbour = PlacedFoundation(Survivor.Ahead(2.5f, 2.5f), 180f);
			var triggers = Field<FoundationTrigger[]>(neighbour, "_foundationTriggers");
			var ahead = triggers[1].transform;

			// Looking at the trigger puts the foundation on it, turned as the trigger is (not facing the player).
			var foundation = Put<ConstructionObject_FOUNDATION>("Foundation", Materials(-1.6f, "Stick", "Rope", "Stick")[1], ahead.position);
			Assert.True(Vector3.Distance(ahead.position, foundation.transform.position) < 0.01f);
			Assert.Equal(180f, foundation.transform.eulerAngles.y, 1);
			// Once built on, the trigger is taken.
			Assert.True(triggers[1].Occupied);

			// Steps go on the side the foundation faces, leading up onto it.
			var stick = Survivor.Spawn("Stick", neighbour.transform.position + new Vector3(-1.3f, 0f, -1.3f));
			var steps = Put<ConstructionObject_STEPS>("Steps", stick, triggers[0].transform.position);
			Assert.True(Vector3.Distance(triggers[0].transform.position, steps.transform.position) < 0.01f);
			Assert.Equal(neighbour.transform.forward, steps.transform.forward);
			Assert.True(triggers[0].Occupied);
		}

		[Fact]
		public void SupportsOnAFoundationsCornersCarryAWallADoorAndARoof()
		{
			Survivor.OnLand();
			HoldHammer();
			var foundation = PlacedFoundation(Survivor.Ahead(2.7f), 180f);
			Vector3 at = foundation.transform.position;
			// A stick laid by each corner gives a support there.
			foreach (var corner in foundation.SupportTriggers)
			{
				var outward = corner.transform.position - at;
				outward.y = 0f;
				Survivor.StandAt(at + outward.normalized * 3.2f);
				Put<ConstructionObject_SUPPORT>("Support", Survivor.Spawn("Stick", at + outward.normalized * 1.6f), corner.transform.position);
			}
			Assert.Equal(4, foundation.Supports);

			// A rope gives the roof over the four supports, another a wall between the two supports in view; a stick and two
			// ropes give a door between two others.
			var top = Field<FoundationTrigger[]>(foundation, "_foundationTriggers")[4];
			var roof = Put<ConstructionObject_ROOF>("Roof", Survivor.Spawn("Rope", at + new Vector3(-1.1f, 0f, -1.1f)), top.transform.position);
			Assert.Same(foundation, roof.Foundation);
			Assert.True(top.Occupied);
			// (Walls and doors go where the view is 3 ahead, so the player steps back to 3 from where they go.)
			Survivor.StandAt(at + new Vector3(0f, 0f, -3f));
			var wall = Put<ConstructionObject_WALL>("Wall", Survivor.Spawn("Rope", at + new Vector3(0f, 0f, -1.45f)), at + new Vector3(0f, 1.4f, -1f),
				at + new Vector3(0f, 0f, -4f));
			Assert.True(Vector3.Distance(at + new Vector3(0f, 1.37f, -1f), wall.transform.position) < 0.01f);
			Survivor.StandAt(at + new Vector3(3f, 0f, 0f));
			var stick = Survivor.Spawn("Stick", at + new Vector3(1.5f, 0f, 0f));
			Survivor.Spawn("Rope", at + new Vector3(1.5f, 0f, 0.3f));
			Survivor.Spawn("Rope", at + new Vector3(1.5f, 0f, -0.3f));
			var door = Put<ConstructionObject_DOOR>("Door", stick, at + new Vector3(1f, 1.4f, 0f), at + new Vector3(4f, 0f, 0f));
			Assert.True(Vector3.Distance(at + new Vector3(1f, 1.37f, 0f), door.transform.position) < 0.01f);
		}

		// A floater (the new raft) takes a raft support on its corner, which then rides on it.
		[Fact]
		public void AFloaterTakesARaftSupportOnItsCorner()
		{
			Survivor.OnLand();
			HoldHammer();
			var floater = Put<Prinelix.Building.CO_NewRaft>("Floater", Materials(-0.3f, "Stick", "Rope", "Stick")[1], Survivor.Ahead(3f, -1.5f));
			TestGame.Run(1f);
			var point = floater.GetComponentsInChildren<Trigger_RaftSupport>().OrderBy(p => Vector3.Distance(p.transform.position, Survivor.Player.transform.position)).First();
			var support = Put<CO_RaftSupport>("Raft Support", Survivor.Spawn("Stick", floater.transform.position + new Vector3(0f, 0f, -1.4f)), point.transform.position);
			Assert.Same(floater.transform, support.transform.parent);
		}
	}
}
