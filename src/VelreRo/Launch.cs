/*
 * Loads prefabs from an asset bundle embedded in the plugin assembly and registers them with the
 * game through Harmony patches. Awake fills the shared static prefabs list before applying the
 * patches, so every patch sees the list already loaded. The ZNetScene patch rebinds shaders and
 * adds the prefabs to the scene's prefab list. The ObjectDB patches build forge recipes through
 * WeaponRecipes and add the prefabs as items, each one guarded by IsObjectDBValid. OnDestroy
 * removes every patch made under this plugin's Harmony ID.
 */
using HarmonyLib;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using System;
using System.Linq;
using static Piece;
using UnityEngine;

namespace VelreRo
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class Launch : BaseUnityPlugin
    {
        public const string PluginGUID = "brivovel.beldevio.ZZ_VelreRo";
        public const string PluginName = "ZZ_VelreRo";
        public const string PluginVersion = "1.0.1";
        /// <summary>
        /// PatchAll and UnpatchSelf both act under this one ID, the plugin GUID.
        /// </summary>
        readonly Harmony harmony = new Harmony(PluginGUID);
        private static readonly string bundleName = "armorlight";
        /// <summary>
        /// Filled once by LoadPrefabs in prefabNames order, and then read by all three patches.
        /// </summary>
        private static List<GameObject> prefabs = new List<GameObject>();
		public static WeaponRecipes weaponRecipes = new WeaponRecipes();
		public static ProjectAshlands.VelreRo velreRo = new ProjectAshlands.VelreRo();
		/// <summary>
		/// Grows on each ObjectDB.Awake call, because each call appends the newly built recipes and
		/// then re-adds the whole list.
		/// </summary>
		public static List<Recipe> recipes = new List<Recipe>();

        private static readonly string[] prefabNames =
        {
            "ArmorLightChest","ArmorLightLegs","HelmetLight","HelmetDarkNew","HelmetDarkNew1","CultInsignia_bal","Opal_bal","Peningar_bal","SoulCore_bal","SurtrAmulet_bal","Amethyst_bal","BrambleHeart_bal","ChaosCore_bal","Emerald_bal","FireGland_bal","Sapphire_bal","SerpentEgg_bal","IceShard_bal"
        };
        
        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        public static class ZNetScene_Awake_Patch
        {
            /// <summary>
            /// This is a prefix, so the prefabs are already in m_prefabs when the original Awake
            /// body runs.
            /// </summary>
            public static void Prefix(ZNetScene __instance)
            {
                  if(__instance==null)
                  {
                      return;
                  }
                  foreach (GameObject newPrefab in prefabs)
                  {
                      velreRo.ReplaceShadersInObject(newPrefab);
                      // Find returns a GameObject that is tested through Unity's bool conversion,
                      // so a name already present skips the add and repeated calls add nothing
                      // twice.
                      if (__instance.m_prefabs.Find(x => x.name == newPrefab.name)) continue;
                      __instance.m_prefabs.Add(newPrefab);
                  }
            }
        }
		
		/// <summary>
		/// HarmonyAfter orders this postfix after any patch on the same method from the Harmony ID
		/// named here.
		/// </summary>
		[HarmonyAfter("FactionPowers")]
        [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
        public static class ObjectDB_CopyOtherDB_Patch
        {
            public static void Postfix()
            {
			
                    if(!IsObjectDBValid())
					{
						return;
					}
					foreach(GameObject item in prefabs)
					{
						AddNewPrefab(item);
					}
			}
        }
		
		[HarmonyAfter("FactionPowers")]
		[HarmonyPatch(typeof(ObjectDB), "Awake")]
        public static class ObjectDB_Awake_Patch
        {
			
            public static void Postfix()
            {	
                
					if(!IsObjectDBValid())
					{
						return;
					}	
					
					// Only the armor names listed in WeaponRecipes get recipes, and all of them
					// are made at the forge.
					var recipesLocal = weaponRecipes.createRecipes(ObjectDB.instance.m_items,prefabs);
					recipes.AddRange(recipesLocal);
		
					// AddRecipe removes entries with the same name first, so with [old A, new A]
					// in the list, ObjectDB ends up holding only the newer A.
					foreach(Recipe recipe in recipes) 
					{
						AddRecipe(recipe);
					}
					
					foreach(GameObject item in prefabs)
					{
						AddNewPrefab(item);
					}
					
            }
        }
		
		
		
        
		private void Awake()
        {	
			init();
        }
		
		private void init()
        {
            // The bundle is loaded before PatchAll, so the prefab list is complete before any
            // patched method can use it.
            LoadAllAssetBundles();
			harmony.PatchAll();
		}
		
		private void OnDestroy()
        {
            harmony.UnpatchSelf();
        }
		
		private static bool IsObjectDBValid()
        {
            return ObjectDB.instance != null && ObjectDB.instance.m_items.Count != 0
                && ObjectDB.instance.m_recipes.Count != 0 && ObjectDB.instance.GetItemPrefab("Amber") != null;
        }
		
        private static AssetBundle assetBundle;

        public static void LoadAllAssetBundles()
        {
            assetBundle = GetAssetBundleFromResources(bundleName);
            LoadPrefabs(assetBundle);
        }
        public static AssetBundle GetAssetBundleFromResources(string filename)
        {
            var execAssembly = Assembly.GetExecutingAssembly();
            // Single throws unless exactly one embedded resource name ends with the file name, so
            // zero matches and two matches both fail.
            var resourceName = execAssembly.GetManifestResourceNames().Single(str => str.EndsWith(filename));

            // The stream is disposed once LoadFromStream has returned the bundle.
            using (var stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                return AssetBundle.LoadFromStream(stream);
            }
        }

        private static void LoadPrefabs(AssetBundle assetBundle)
        {
            foreach (string prefabName in prefabNames)
            {
				Debug.LogWarning("Loading item: " + prefabName);
                // LoadAsset returns null for a path that is not in the bundle, so each name in
                // prefabNames must exist under this folder.
                GameObject prefab = assetBundle.LoadAsset<GameObject>(
                    $"Assets/Custom/Comission/WhiteKnight/{prefabName}.prefab");
                prefab.SetActive(true);
                prefabs.Add(prefab);
            }
        }
		
		
		
		
		
		private static void AddRecipe(Recipe recipe)
        {
			// Every recipe with the same name is removed before the add, so repeated calls leave
			// exactly one entry per name.
			int removedCount = ObjectDB.instance.m_recipes.RemoveAll(x => x.name == recipe.name);
                if (removedCount > 0)
                {
                    Debug.Log(string.Format("Recipe ({0}): {1} instances removed.", recipe.name, removedCount));
                }
				ObjectDB.instance.m_recipes.Add(recipe);
				Debug.Log("Recipe ("+recipe.name +")  added.");
        }
		
		private static void AddNewPrefab(GameObject newPrefab)
        {
			
            ItemDrop itemDrop = newPrefab.GetComponent<ItemDrop>();
            // Only prefabs with an ItemDrop whose name ObjectDB doesn't know yet are added; the
            // else branch is reached in both other cases, including an item that is already
            // registered.
            if (itemDrop != null && ObjectDB.instance.GetItemPrefab(newPrefab.name) == null)
            {
                ObjectDB.instance.m_items.Add(newPrefab);
                // m_itemByHash is private, so it is read by reflection; writing the name's stable
                // hash keeps that table in step with m_items.
                Dictionary<int, GameObject> itemByHash = (Dictionary<int, GameObject>)typeof(ObjectDB).GetField("m_itemByHash", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ObjectDB.instance);
                itemByHash[newPrefab.name.GetStableHashCode()] = newPrefab;
				Debug.Log(newPrefab.name +" - Added to the Game");
            }else	{
				Debug.LogError(newPrefab.name +" - ItemDrop not found on prefab");
			}
        }
		
    }
}
