/*
 * Builds crafting data from the game's item prefabs. createRecipes finds the forge among the
 * Hammer's build pieces. It creates one forge recipe for each loaded prefab whose name is in
 * toRecipe, and createResources picks the requirements by item name. CreatePieceRecipe instead
 * makes a prefab a Hammer build piece at the workbench, with a fixed cost. Both first store the
 * item list in the items field, because createReq resolves every material from that list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using static Piece;
using UnityEngine;

namespace VelreRo
{
	public class WeaponRecipes
	{
		private List<GameObject> pieces;
		private List<GameObject> items;
		public List<Recipe> recipes;
		
		/// <summary>
		/// Only prefabs named here receive recipes; the other loaded prefabs get none.
		/// </summary>
		private string[] toRecipe = {"ArmorLightChest","ArmorLightLegs","HelmetLight","HelmetDarkNew","HelmetDarkNew1"};
		
		public void CreatePieceRecipe(GameObject piecePrefab, List<GameObject> items)
        {
            this.items = items;
            var hammer = items.Find(x => x.name == "Hammer");
            // This is the Hammer's build piece list, which is searched for the workbench and
            // extended below.
            var defaultPieces = hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;

            var piece = piecePrefab.GetComponent<Piece>();
            // Copies the Piece display name onto any Chair, Fermenter, Door, ItemStand or
            // Container on the same object, so they all show the same name.
            CheckForOtherNames(piece, piece.m_name);

            var list = new List<Requirement>();
            list.Add(createReq("Wood", 6, 0));
			list.Add(createReq("BoneFragments", 5, 0));
			list.Add(createReq("Mushroom", 2, 0));
			list.Add(createReq("Coal", 2, 0));

            // This is null when no workbench is in the Hammer's list, which leaves the piece
            // without a crafting station.
            piece.m_craftingStation = FindStation(defaultPieces, "piece_workbench");
            piece.m_resources = list.ToArray();

            // The piece is added only when no piece of the same name is listed, so repeated calls
            // don't add it twice.
            if (defaultPieces.Find(x => x.name == piecePrefab.name) == null)
            {
                defaultPieces.Add(piecePrefab);
            }
        }

        private CraftingStation FindStation(List<GameObject> list, string name)
        {
            var gameObject = list.Find(x => x.name == name);
            if (gameObject != null)
            {
                return gameObject.GetComponent<CraftingStation>();
            }

            return null;
        }

        private void CheckForOtherNames(Piece piece, string name)
        {
            var chair = piece.GetComponent<Chair>();
            if (chair != null)
            {
                chair.m_name = name;
            }
            var fermenter = piece.GetComponent<Fermenter>();
            if (fermenter != null)
            {
                fermenter.m_name = name;
            }
            var door = piece.GetComponent<Door>();
            if (door != null)
            {
                door.m_name = name;
            }
            var itemStand = piece.GetComponent<ItemStand>();
            if (itemStand != null)
            {
                itemStand.m_name = name;
            }
            var container = piece.GetComponent<Container>();
            if (container != null)
            {
                container.m_name = name;
            }
        }
		
		public List<Recipe> createRecipes(List<GameObject> items, List<GameObject> weapons)
        {
            this.items = items;
			// Items must contain Hammer, and its pieces must contain forge; otherwise Find returns
			// null and the member access that follows throws.
			pieces = items.Find(x => x.name == "Hammer").
                    GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;
            var recipesLocal = new List<Recipe>();
            var forgeStation = this.pieces.Find(x => x.name == "forge").GetComponent<CraftingStation>();
			// Every recipe built here uses forge station level 1.
			var forgeStationsLvl = 1;

            foreach (GameObject weapon in weapons)
            {
				if(toRecipe.Contains(weapon.name))
				{
					var recipe = ScriptableObject.CreateInstance<Recipe>();
								recipe.m_item = weapon.GetComponent<ItemDrop>();
								recipe.m_amount =1;
				
								recipe.m_craftingStation = forgeStation;
								recipe.m_minStationLevel = forgeStationsLvl;
								// The Recipe_ prefix plus the item name is the key that AddRecipe
								// in Launch uses to replace an earlier recipe of the same name.
								recipe.name="Recipe_"+weapon.name;
								recipe.m_enabled = true;
								
								recipe.m_resources = createResources(weapon);
					
					recipesLocal.Add(recipe);
				}
			}
			
			return recipesLocal;
            
		}
		

        /// <summary>
        /// Names that match no case fall to default and yield an empty array, so the recipe lists
        /// no requirements.
        /// </summary>
        private Requirement[] createResources(GameObject item)
        {
            var requirements = new List<Requirement>();
            switch (item.name)
            {
                // Chest and legs cost 10 Silver, 10 Iron, 2 BoneFragments and 2 Mushroom; only
                // Silver has a nonzero per-level amount, which is 6.
                case "ArmorLightChest":
                    requirements.Add(createReq("Silver", 10,6));
                    requirements.Add(createReq("Iron", 10,0));
                    requirements.Add(createReq("BoneFragments", 2,0));
                    requirements.Add(createReq("Mushroom", 2,0));
                    break;
                case "ArmorLightLegs":
				
                    requirements.Add(createReq("Silver", 10,6));
                    requirements.Add(createReq("Iron", 10,0));
                    requirements.Add(createReq("BoneFragments", 2,0));
                    requirements.Add(createReq("Mushroom", 2,0));
                    break;
				// The three helmets share half the body cost: 5 Silver with 3 per level, 5 Iron, 1
				// BoneFragments and 1 Mushroom.
				case "HelmetLight":
				
                    requirements.Add(createReq("Silver", 5,3));
                    requirements.Add(createReq("Iron", 5,0));
                    requirements.Add(createReq("BoneFragments", 1,0));
                    requirements.Add(createReq("Mushroom", 1,0));
                    break;
				case "HelmetDarkNew":
				
                    requirements.Add(createReq("Silver", 5,3));
                    requirements.Add(createReq("Iron", 5,0));
                    requirements.Add(createReq("BoneFragments", 1,0));
                    requirements.Add(createReq("Mushroom", 1,0));
                    break;
				case "HelmetDarkNew1":
				
                    requirements.Add(createReq("Silver", 5,3));
                    requirements.Add(createReq("Iron", 5,0));
                    requirements.Add(createReq("BoneFragments", 1,0));
                    requirements.Add(createReq("Mushroom", 1,0));
                    break;
                default:
				
					break;
            }
            return requirements.ToArray();
        }

        /// <summary>
        /// items.Find returns null for an unknown material name, and GetComponent then throws, so
        /// each name must be an item prefab in the list that was last passed in.
        /// </summary>
        private Requirement createReq(string name, int amount, int amountPerLevel)
        {
            var req = new Requirement();
            req.m_recover = true;
            var itemPrefab = items.Find(x => x.name == name);
            var itemDrop = itemPrefab.GetComponent<ItemDrop>();
            req.m_resItem = itemDrop;
            req.m_amount = amount;
            req.m_amountPerLevel = amountPerLevel;
            return req;
        }
    }
}
