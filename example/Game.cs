// Plays the host: BepInEx adds the plug-in, the game wakes its ZNetScene and ObjectDB.
using System;
using System.Linq;
using UnityEngine;
using VelreRo;

public static class Game
{
	public static readonly string[] vanillaItems = { "Amber", "Silver", "Iron", "BoneFragments", "Mushroom", "Wood", "Coal" };

	public static GameObject Prefab<T>(string name) where T : Component
	{
		var prefab = new GameObject(name);
		prefab.AddComponent<T>();
		return prefab;
	}

	// A component on an object not yet active, to be filled before SetActive(true) wakes it.
	public static T Asleep<T>() where T : Component
	{
		var gameObject = new GameObject(typeof(T).Name);
		gameObject.SetActive(false);
		return gameObject.AddComponent<T>();
	}

	/// <summary>
	/// The object is active, so the component's Awake, and any patch on it, runs before this
	/// returns.
	/// </summary>
	public static T Wake<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

	// The game's DB as its scene holds it, before it wakes: the vanilla items and one recipe.
	public static ObjectDB VanillaDB(params string[] items)
	{
		var db = Asleep<ObjectDB>();
		var hammer = Prefab<ItemDrop>("Hammer");
		hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = new PieceTable
		{
			m_pieces = { Prefab<CraftingStation>("forge"), Prefab<CraftingStation>("piece_workbench") }
		};
		db.m_items.Add(hammer);
		db.m_items.AddRange(items.Select(Prefab<ItemDrop>));
		var recipe = ScriptableObject.CreateInstance<Recipe>();
		recipe.name = "Recipe_Hammer";
		recipe.m_item = hammer.GetComponent<ItemDrop>();
		recipe.m_resources = new Piece.Requirement[0];
		db.m_recipes.Add(recipe);
		return db;
	}

	public static Launch StartPlugin() => new GameObject("BepInEx_Manager").AddComponent<Launch>();

	static void Main()
	{
		// The plug-in starts first, so its patches are in place before the scene and the DBs below
		// wake.
		var plugin = StartPlugin();
		var scene = Wake<ZNetScene>();
		var menuDB = Wake<ObjectDB>();
		// The menu DB never runs Awake; it gets its items only through CopyOtherDB, from a DB
		// still asleep.
		menuDB.CopyOtherDB(VanillaDB(vanillaItems));
		var db = VanillaDB(vanillaItems);
		db.gameObject.SetActive(true);

		foreach (var recipe in db.m_recipes)
			Console.WriteLine($"{recipe.name}: {recipe.m_item.gameObject.name} at {recipe.m_craftingStation?.gameObject.name} level {recipe.m_minStationLevel}, needs "
				+ string.Join(", ", recipe.m_resources.Select(r => $"{r.m_resItem.gameObject.name} {r.m_amount} (+{r.m_amountPerLevel} a level)")));
		Console.WriteLine($"game DB: {db.m_items.Count} items; menu DB: {menuDB.m_items.Count} items; scene: {scene.m_prefabs.Count} prefabs");
		UnityEngine.Object.Destroy(plugin);
	}
}
