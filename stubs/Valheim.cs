// Stand-in for Valheim's own classes: only the fields and methods the plug-in and its host use.
using System.Collections.Generic;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
	public List<GameObject> m_prefabs = new List<GameObject>();

	/// <summary>
	/// An empty Awake in this stub, unlike Valheim's, so anything a woken scene gains comes only
	/// from code patched onto this method.
	/// </summary>
	private void Awake() { }
}

public class ObjectDB : MonoBehaviour
{
	public static ObjectDB instance;
	public List<GameObject> m_items = new List<GameObject>();
	public List<Recipe> m_recipes = new List<Recipe>();
	private Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

	private void Awake()
	{
		instance = this;
		UpdateRegisters();
	}

	public void CopyOtherDB(ObjectDB other)
	{
		m_items = new List<GameObject>(other.m_items);
		m_recipes = new List<Recipe>(other.m_recipes);
		UpdateRegisters();
	}

	private void UpdateRegisters()
	{
		m_itemByHash.Clear();
		foreach (var item in m_items) m_itemByHash[item.name.GetStableHashCode()] = item;
	}

	public GameObject GetItemPrefab(string name) => m_itemByHash.GetValueOrDefault(name.GetStableHashCode());
}

public class Recipe : ScriptableObject
{
	public ItemDrop m_item;
	public int m_amount;
	public bool m_enabled;
	public CraftingStation m_craftingStation;
	public int m_minStationLevel;
	public Piece.Requirement[] m_resources;
}

public class Piece : MonoBehaviour
{
	public string m_name;
	public CraftingStation m_craftingStation;
	public Requirement[] m_resources;

	public class Requirement
	{
		public ItemDrop m_resItem;
		public int m_amount;
		public int m_amountPerLevel;
		public bool m_recover;
	}
}

public class PieceTable
{
	public List<GameObject> m_pieces = new List<GameObject>();
}

public class ItemDrop : MonoBehaviour
{
	public ItemData m_itemData = new ItemData();

	public class ItemData
	{
		public SharedData m_shared = new SharedData();
	}

	public class SharedData
	{
		public PieceTable m_buildPieces;
	}
}

public class CraftingStation : MonoBehaviour { }

public class Chair : MonoBehaviour { public string m_name; }

public class Fermenter : MonoBehaviour { public string m_name; }

public class Door : MonoBehaviour { public string m_name; }

public class ItemStand : MonoBehaviour { public string m_name; }

public class Container : MonoBehaviour { public string m_name; }

public static class StringExtensions
{
	// FNV-1a: the same for a name on every run, unlike string.GetHashCode.
	public static int GetStableHashCode(this string text)
	{
		unchecked
		{
			int hash = (int)2166136261;
			foreach (char c in text) hash = (hash ^ c) * 16777619;
			return hash;
		}
	}
}
