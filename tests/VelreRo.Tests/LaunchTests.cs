// The plug-in started once, as BepInEx starts it; the scene and DBs woken as the example's game wakes them.
using System.Linq;
using HarmonyLib;
using UnityEngine;
using VelreRo;
using Xunit;

public class LaunchTests
{
	static readonly Launch plugin;

	/// <summary>
	/// Runs once for the class, and every test shares this one plug-in and the process-wide patches
	/// it leaves. The object is active, so the stub's AddComponent sends Awake at once.
	/// </summary>
	static LaunchTests() => plugin = Game.StartPlugin();

	static ObjectDB WakeDB(ObjectDB db)
	{
		// VanillaDB returns a DB on an inactive object, so ObjectDB.Awake and any patch on it run
		// only here. Each test reads the DB after that call.
		db.gameObject.SetActive(true);
		return db;
	}

	static string[] Describe(Piece.Requirement[] requirements) =>
		requirements.Select(r => $"{r.m_resItem.gameObject.name} {r.m_amount} {r.m_amountPerLevel} {r.m_recover}").ToArray();

	[Fact]
	public void StartLoadsTheBundleAndPatchesTheGame()
	{
		// Only patches whose owners include this plug-in's GUID count, so other patches in the
		// process do not change the list.
		var patched = Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains(Launch.PluginGUID));
		Assert.Equal(new[] { "ObjectDB.Awake", "ObjectDB.CopyOtherDB", "ZNetScene.Awake" }, patched.Select(m => m.DeclaringType.Name + "." + m.Name).OrderBy(n => n));
		var prefabs = Game.Wake<ZNetScene>().m_prefabs;
		// Eighteen prefabs reach a scene woken with the plug-in running. Each must be active and
		// carry an ItemDrop.
		Assert.Equal(18, prefabs.Count);
		Assert.All(prefabs, prefab => Assert.True(prefab.activeSelf && prefab.GetComponent<ItemDrop>()));
		Assert.Contains(prefabs, prefab => prefab.name == "ArmorLightChest");
	}

	[Fact]
	public void APrefabAlreadyInTheSceneIsNotAddedTwice()
	{
		// The scene starts asleep, so the test's own "Opal_bal" is in the list before Awake runs.
		var scene = Game.Asleep<ZNetScene>();
		var own = new GameObject("Opal_bal");
		scene.m_prefabs.Add(own);
		scene.gameObject.SetActive(true);
		// The count stays at 18 and the one entry named "Opal_bal" is the test's object. So the
		// plug-in skipped its own prefab of that name instead of adding a second one.
		Assert.Equal(18, scene.m_prefabs.Count);
		Assert.Same(own, Assert.Single(scene.m_prefabs, prefab => prefab.name == "Opal_bal"));
	}

	[Fact]
	public void PrefabsReachTheSceneWithTheGameShaders()
	{
		Shader.loaded.Add(new Shader { name = "Custom/Creature" });
		var prefab = Game.Wake<ZNetScene>().m_prefabs.Find(p => p.name == "HelmetLight");
		var material = new Material(new Shader { name = "Brivovel/Creature" });
		prefab.AddComponent<Renderer>().sharedMaterials = new[] { material };
		// The renderer was added after the first scene woke, and only this second wake can change
		// the material. So the shader is swapped on the same prefab object the first scene
		// received.
		Game.Wake<ZNetScene>();
		Assert.Equal("Custom/Creature", material.shader.name);
	}

	[Fact]
	public void ShadersFollowTheGameNaming()
	{
		foreach (var name in new[] { "Lux Lit Particles/ Bumped", "Particles/Standard Surface", "Particles/Standard Unlit2", "Custom/Water" })
			Shader.loaded.Add(new Shader { name = name });
		// The asserts below expect "Brivovel/ Bumped" to become "Lux Lit Particles/ Bumped",
		// "Brivovel/Standard Surface2" to become "Particles/Standard Surface" and
		// "Brivovel/Standard Unlit" to become "Particles/Standard Unlit2". "Standard" and
		// "Brivovel/Lacking" are expected to keep their shaders.
		var materials = new[] { "Brivovel/ Bumped", "Brivovel/Standard Surface2", "Brivovel/Standard Unlit", "Standard", "Brivovel/Lacking" }
			.Select(name => new Material(new Shader { name = name })).ToArray();
		var prefab = new GameObject("armour");
		prefab.AddComponent<Renderer>().sharedMaterials = materials;
		var velreRo = new ProjectAshlands.VelreRo();
		velreRo.ReplaceShadersInObject(prefab);
		Assert.Equal(new[] { "Lux Lit Particles/ Bumped", "Particles/Standard Surface", "Particles/Standard Unlit2", "Standard", "Brivovel/Lacking" },
			materials.Select(m => m.shader.name));

		// Shader.loaded is static and never cleared, so shaders added by earlier tests are also in
		// it here. The found set must still include "Custom/Water" and leave out
		// "Particles/Standard Surface", even though both are loaded.
		velreRo.findShadersByName();
		var found = velreRo.shaders.Select(shader => shader.name);
		Assert.Contains("Custom/Water", found);
		Assert.DoesNotContain("Custom/Blob", found);
		Assert.DoesNotContain("Particles/Standard Surface", found);
	}

	[Fact]
	public void AValidDBGetsTheForgeRecipesAndItems()
	{
		var db = WakeDB(Game.VanillaDB(Game.vanillaItems));
		// Six recipes means the vanilla hammer recipe plus five from the plug-in.
		Assert.Equal(6, db.m_recipes.Count);
		var chest = db.m_recipes.Single(r => r.name == "Recipe_ArmorLightChest");
		Assert.Equal("forge", chest.m_craftingStation.gameObject.name);
		Assert.Equal(1, chest.m_minStationLevel);
		Assert.Equal(new[] { "Silver 10 6 True", "Iron 10 0 True", "BoneFragments 2 0 True", "Mushroom 2 0 True" }, Describe(chest.m_resources));
		// The recipe must point at the same ItemDrop that the DB's name-hash lookup returns.
		Assert.Same(db.GetItemPrefab("ArmorLightChest").GetComponent<ItemDrop>(), chest.m_item);
		// 26 items is the hammer and seven vanilla items (8), plus the plug-in's 18.
		Assert.Equal(26, db.m_items.Count);
		Assert.NotNull(db.GetItemPrefab("IceShard_bal"));
	}

	[Fact]
	public void AnInvalidDBIsLeftAloneAndARecipeOfTheSameNameIsReplaced()
	{
		// Without Amber the DB keeps only its hammer recipe and five items (the hammer plus four),
		// so nothing is added.
		var withoutAmber = WakeDB(Game.VanillaDB("Silver", "Iron", "BoneFragments", "Mushroom"));
		Assert.Equal(new[] { "Recipe_Hammer" }, withoutAmber.m_recipes.Select(r => r.name));
		Assert.Equal(5, withoutAmber.m_items.Count);

		var db = Game.VanillaDB(Game.vanillaItems);
		var old = db.m_recipes[0];
		// Renaming the vanilla recipe gives it the plug-in's recipe name. After waking, the single
		// recipe of that name must be a different object, so the plug-in replaced it rather than
		// adding a second one.
		old.name = "Recipe_HelmetLight";
		WakeDB(db);
		Assert.NotSame(old, Assert.Single(db.m_recipes, r => r.name == "Recipe_HelmetLight"));
	}

	[Fact]
	public void ItemsSurviveTheDBCopy()
	{
		var menuDB = Game.Wake<ObjectDB>();
		// The source DB stays asleep, so its Awake never runs. The 26 items and the working lookup
		// must therefore come from the copy itself.
		menuDB.CopyOtherDB(Game.VanillaDB(Game.vanillaItems));
		Assert.Equal(26, menuDB.m_items.Count);
		Assert.NotNull(menuDB.GetItemPrefab("ArmorLightChest"));
	}

	[Fact]
	public void StopLeavesTheGameAsItMadeIt()
	{
		// In the stub this calls Launch's OnDestroy at once. Afterwards a new scene must get no
		// prefabs and a vanilla DB must keep its 8 items and 1 recipe.
		Object.Destroy(plugin);
		try
		{
			Assert.Empty(Game.Wake<ZNetScene>().m_prefabs);
			var db = WakeDB(Game.VanillaDB(Game.vanillaItems));
			Assert.Equal(8, db.m_items.Count);
			Assert.Single(db.m_recipes);
		}
		finally
		{
			// the patches are process-wide: put them back for the other tests
			new Harmony(Launch.PluginGUID).PatchAll(typeof(Launch).Assembly);
		}
	}

	[Fact]
	public void APieceGetsTheWorkbenchRecipeOnce()
	{
		var items = Game.VanillaDB(Game.vanillaItems).m_items;
		var gameO = Game.Prefab<Piece>("piece_door");
		var piece = gameO.GetComponent<Piece>();
		piece.m_name = "$piece_door";
		var door = gameO.AddComponent<Door>();
		var weaponRecipes = new WeaponRecipes();
		weaponRecipes.CreatePieceRecipe(gameO, items);
		// A second call on the same piece is made on purpose. The hammer's piece table, items[0],
		// must still hold the door only once.
		weaponRecipes.CreatePieceRecipe(gameO, items);
		Assert.Equal("piece_workbench", piece.m_craftingStation.gameObject.name);
		Assert.Equal(new[] { "Wood 6 0 True", "BoneFragments 5 0 True", "Mushroom 2 0 True", "Coal 2 0 True" }, Describe(piece.m_resources));
		// The door's own name is left as it was.
		Assert.Equal("$piece_door", door.m_name);
		Assert.Single(items[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces, p => p == gameO);
	}
}
