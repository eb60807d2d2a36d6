// Stand-in for BepInEx, the plug-in loader: the attribute and base class a plug-in is written against.
using System;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		/// <summary>
		/// The arguments are dropped; BepInEx keeps them.
		/// </summary>
		public BepInPlugin(string GUID, string Name, string Version) { }
	}

	public class BaseUnityPlugin : MonoBehaviour { }
}

namespace BepInEx.Configuration
{
	public class ConfigFile { }
}

namespace HarmonyLib
{
	// HarmonyX's UnpatchSelf, which BepInEx ships in place of Lib.Harmony.
	public static class HarmonyXExtensions
	{
		public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
	}
}
