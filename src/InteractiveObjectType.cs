/*
 * Lists every kind of interactive object, grouped by comment into various, tutorial, building,
 * crafting, food, medical, tools, animals and novelty items. Most members carry a Description
 * attribute holding a readable label; INVALID and BASE have none. Members take implicit sequential
 * values from 0, so a member's number depends on its position: INVALID is 0, BASE 1, CONTAINER 2,
 * TUTORIAL_COCKTAIL 3.
 */
using System;
using UnityEngine;

[Serializable]
public enum InteractiveObjectType {
	/// <summary>
	/// INVALID is 0, so an unset field of this type reads as INVALID. Inserting or reordering
	/// members shifts the number of every later member, which changes the meaning of any number
	/// already stored.
	/// </summary>
	INVALID,
	BASE,

	// Various
	[Description("Container")]
	CONTAINER,

	// Tutorial
	[Description("Cocktail")]
	TUTORIAL_COCKTAIL,
	[Description("Cocktail Items")]
	TUTORIAL_ITEMS,

	// Foundation
	[Description("Foundation")]
	BUILDING_FOUNDATION,
	[Description("Support")]
	BUILDING_FOUNDATION_SUPPORT,
	[Description("Roof")]
	BUILDING_FOUNDATION_ROOF,
	[Description("Wall")]
	BUILDING_FOUNDATION_WALL,
	[Description("Door")]
	BUILDING_FOUNDATION_DOOR,
	[Description("Ladder")]
	BUILDING_FOUNDATION_LADDER,

	/// <summary>
	/// Raft and Motor follow Ladder in the foundation run, so their numbers sit just after the
	/// other foundation parts.
	/// </summary>
	[Description("Raft")]
	BUILDING_FOUNDATION_RAFT,
	[Description("Motor")]
	BUILDING_FOUNDATION_RAFT_MOTOR,

	// Fish Trap
	[Description("Fish Trap")]
	BUILDING_TRAP_FISH,

	// Engines
	[Description("Engine")]
	BUILDING_ENGINE,
	[Description("Engine Pump")]
	BUILDING_ENGINE_PUMP,
	[Description("Engine Cannister")]
	BUILDING_ENGINE_CANISTER,
	[Description("Propeller")]
	BUILDING_ENGINE_PROPELLER,

	// Crafting
	[Description("Stick")]
	CRAFTING_STICK,
	[Description("Log")]
	CRAFTING_STICK_LOG,
	[Description("Rock")]
	CRAFTING_ROCK,
	[Description("Rock Shard")]
	CRAFTING_ROCK_SHARD,
	[Description("Campfire")]
	CRAFTING_FIRE,
	[Description("Fire Pit")]
	CRAFTING_FIRE_PIT,
	[Description("Fire Spit")]
	CRAFTING_FIRE_SPIT,
	[Description("Palm Leaf")]
	CRAFTING_PALM_LEAF,
	[Description("Cloth")]
	CRAFTING_CLOTH,

	// Food
	[Description("Coconut")]
	FOOD_COCONUT,
	[Description("Drinkable Coconut")]
	FOOD_COCONUT_DRINKABLE,
	[Description("Coconut Half")]
	FOOD_COCONUT_HALF,
	[Description("Coconut Husk")]
	FOOD_COCONUT_HUSK,
	/// <summary>
	/// FOOD_COCONUT_GREEN shares the label "Coconut" with FOOD_COCONUT, so the label alone cannot
	/// tell the two apart.
	/// </summary>
	[Description("Coconut")]
	FOOD_COCONUT_GREEN,
	[Description("Banana")]
	FOOD_BANANA,
	[Description("Unripe Banana")]
	FOOD_BANANA_UNRIPE,
	[Description("Canned Beans")]
	FOOD_CAN_BEANS,
	[Description("Opened Can of Beans")]
	FOOD_CAN_BEANS_OPENED,
	[Description("Potato")]
	FOOD_POTATO,
	[Description("Water Bottle")]
	FOOD_WATER_BOTTLE,
	[Description("Shark Meat")]
	FOOD_SHARK_MEAT,

	// Medical
	[Description("Bandage")]
	MEDICAL_BANDAGE,
	[Description("Morphine")]
	MEDICAL_MORPHINE,
	[Description("Vitamins")]
	MEDICAL_VITAMINS,
	[Description("Antibiotics")]
	MEDICAL_ANTIBIOTICS,
	[Description("Antivenom")]
	MEDICAL_ANTIVENOM,

	// Tools
	[Description("Crude Knife")]
	TOOLS_CRUDE_KNIFE,
	/// <summary>
	/// TOOLS_KNIFE_SML shows simply as "Knife", while the large variant carries "Large Knife".
	/// </summary>
	[Description("Knife")]
	TOOLS_KNIFE_SML,
	[Description("Large Knife")]
	TOOLS_KNIFE_LRG,
	[Description("Machette")]
	TOOLS_MACHETTE,
	[Description("Hammer")]
	TOOLS_HAMMER,
	[Description("Crude Hammer")]
	TOOLS_CRUDE_HAMMER,
	[Description("Axe")]
	TOOLS_AXE,
	[Description("Crude Axe")]
	TOOLS_CRUDE_AXE,
	[Description("Flashlight")]
	TOOLS_FLASHLIGHT,
	[Description("Torch")]
	TOOLS_TORCH,
	[Description("Lighter")]
	TOOLS_LIGHTER,
	[Description("Lantern")]
	TOOLS_LANTERN,
	[Description("Camera")]
	TOOLS_CAMERA,
	[Description("Binoculars")]
	TOOLS_BINOCULARS,
	[Description("Bucket")]
	TOOLS_BUCKET,
	[Description("Crude Spear")]
	TOOLS_CRUDE_SPEAR,
	[Description("Speargun")]
	TOOLS_SPEAR_GUN,
	[Description("Gun")]
	TOOLS_GUN,
	[Description("Bow")]
	TOOLS_BOW,
	[Description("Arrow")]
	TOOLS_ARROW,
	[Description("Ducttape")]
	TOOLS_DUCTTAPE,
	/// <summary>
	/// The label differs from the member name here: TOOLS_ROPE shows as "Lashing".
	/// </summary>
	[Description("Lashing")]
	TOOLS_ROPE,
	[Description("Compass")]
	TOOLS_COMPASS,
	[Description("Flare")]
	TOOLS_FLARE,
	[Description("Paddle")]
	TOOLS_PADDLE,
	[Description("Whistle")]
	TOOLS_WHISTLE,

	/// <summary>
	/// TOOLS_FUELCAN shows as "Jerrycan", and TOOLS_CRUDE_FISHINGROD below shows as "Fishing Rod"
	/// without the crude prefix.
	/// </summary>
	[Description("Jerrycan")]
	TOOLS_FUELCAN,
	[Description("Fishing Rod")]
	TOOLS_CRUDE_FISHINGROD,
	[Description("Labelmaker")]
	TOOLS_LABEL_MAKER,
	[Description("Air Tank")]
	TOOLS_AIRTANK,
	[Description("Flippers")]
	TOOLS_FLIPPERS,
	[Description("Goggles")]
	TOOLS_GOGGLES,

	// Animals
	[Description("Fish")]
	ANIMALS_FISH,
	[Description("Lionfish")]
	ANIMALS_LION_FISH,
	[Description("Crab")]
	ANIMALS_CRAB,
	[Description("Stingray")]
	ANIMALS_STINGRAY,
	[Description("Shark")]
	ANIMALS_SHARK,

	// Easter Eggs AKA Novelty
	[Description("Easter Egg")]
	EASTEREGG,
	[Description("Wollie")]
	EASTEREGG_WOLLIE,
	/// <summary>
	/// EASTEREGG_DEADEX shows as "Mystery Box"; the label does not follow the member name.
	/// </summary>
	[Description("Mystery Box")]
	EASTEREGG_DEADEX,
	[Description("Divers Slate")]
	EASTEREGG_DIVERSLATE,
	[Description("Sign")]
	EASTEREGG_SIGN,
}
