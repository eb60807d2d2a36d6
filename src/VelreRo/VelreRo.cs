/*
 * Rebinds the shaders on loaded prefab materials to shaders that exist in the running game.
 * ReplaceShadersInObject walks every renderer under a GameObject and rewrites shader names that
 * carry the bundle's prefix to "Custom". It adjusts the result with checkNaming and resolves it
 * with Shader.Find. findShadersByName separately collects whichever names in shaderlist resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using HarmonyLib;
using BepInEx;
using BepInEx.Configuration;
using static Piece;

namespace ProjectAshlands
{
    public class VelreRo
    {
        public string[] shaderlist = new []
        {
			"Custom/AlphaParticle",
			"Custom/Blob",
			"Custom/Bonemass",
			"Custom/Clouds",
			"Custom/Creature",
			"Custom/Decal",
			"Custom/Distortion",
			"Custom/Flow",
			"Custom/FlowOpaque",
			"Custom/Grass",
			"Custom/GuiScroll",
			"Custom/Heightmap",
			"Custom/icon",
			"Custom/InteriorSide",
			"Custom/LitGui",
			"Custom/LitParticles",
			"Custom/mapshader",
			"Custom/ParticleDecal",
			"Custom/Piece",
			"Custom/Player",
			"Custom/Rug",
			"Custom/ShadowBlob",
			"Custom/SkyboxProcedural",
			"Custom/SkyObject",
			"Custom/StaticRock",
			"Custom/Tar",
			"Custom/Trilinearmap",
			"Custom/UI/BGBlur",
			"Custom/Vegetation",
			"Custom/Water",
			"Custom/WaterBottom",
			"Custom/WaterMask",
			"Custom/Yggdrasil",
			"Custom/Yggdrasil/root",
			"Hidden/BlitCopyHDRTonemap",
			"Hidden/Dof/DepthOfFieldHdr",
			"Hidden/Dof/DX11Dof",
			"Hidden/Internal-Loading",
			"Hidden/Internal-UIRDefaultWorld",
			"Hidden/SimpleClear",
			"Hidden/SunShaftsComposite",
			"Lux Lit Particles/ Bumped",
			"Lux Lit Particles/ Tess Bumped",
			"Particles/Standard Surface2",
			"Particles/Standard Unlit2",
			"Standard TwoSided",
			"ToonDeferredShading2017",
			"Unlit/DepthWrite",
			"Unlit/Lighting"
		};
        /// <summary>
        /// Only shaders that Shader.Find resolves are appended, and a second call appends again
        /// without clearing the list.
        /// </summary>
        public List<Shader> shaders = new List<Shader>();
		public void findShadersByName()
		{
			foreach (var shaderName in shaderlist) {
				var shader = Shader.Find(shaderName);
				if (shader != null)
				{
					shaders.Add(shader);
				}
			}
		}

		public void ReplaceShadersInObject(GameObject gameObject)
		{
			if (gameObject == null)
			{
				return;
			}
			// Get all renderer components in the game object and its children
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			
			if (renderers == null || renderers.Length == 0)
			{
				return;
			}
			
			foreach (var renderer in renderers)
			{
					// sharedMaterials are the material assets themselves, so a swapped shader
					// affects every renderer that uses the same material.
					Material[] materials = renderer.sharedMaterials;

					if (materials == null || materials.Length == 0)
					{
						continue;
					}
					
					// Replace the materials
					foreach (var material in materials)
					{
						var materialShaderName = material.shader.name;
						
						// The match is exact, so a shader named Standard is kept as it is.
						if (materialShaderName == "Standard")
						{
							continue;
						}
						if (materialShaderName.Contains("Brivovel"))
						{
							
							// Replace swaps every occurrence of the prefix, not only the leading
							// one.
							var replaceShaderName = materialShaderName.Replace("Brivovel","Custom");
							replaceShaderName = checkNaming(replaceShaderName);
							
							Shader replaceShader = Shader.Find(replaceShaderName);
							

							// When no game shader has the rewritten name, the material keeps its
							// original shader and the loop moves on to the next material.
							if (replaceShader == null)
							{
								Debug.LogWarning("[BrivovelLightArmor]: Shader not found "+ replaceShaderName);
								continue;
							}
							material.shader = replaceShader;
						}
					
				}
				
			}
		}
		
		/// <summary>
		/// Each branch starts again from the incoming name, so a later branch that matches
		/// overwrites an earlier result. For example, Custom/Standard Unlit becomes
		/// Particles/Standard Unlit and then Particles/Standard Unlit2. Custom/Standard Unlit2
		/// passes through Standard Unlit22 and ends at the same Particles/Standard Unlit2.
		/// </summary>
		private string checkNaming(string name)
		{
			var fixedName = name;
			if(name.Contains("Bumped"))
			{
				fixedName=name.Replace("Custom","Lux Lit Particles");
			}
			// Any name that holds Tess Bumped also holds Bumped, so this gives the same result as
			// the check above.
			if(name.Contains("Tess Bumped"))
			{
				fixedName=name.Replace("Custom","Lux Lit Particles");
			}
			if(name.Contains("Standard Surface"))
			{
				// For example, Custom/Standard Surface2 becomes Particles/Standard Surface2 and
				// then Particles/Standard Surface.
				fixedName=name.Replace("Custom","Particles");
				fixedName=fixedName.Replace("Standard Surface2","Standard Surface");
			}
			if(name.Contains("Standard Unlit"))
			{
				fixedName=name.Replace("Custom","Particles");
				fixedName=fixedName.Replace("Standard Unlit","Standard Unlit2");
				fixedName=fixedName.Replace("Standard Unlit22","Standard Unlit2");
			}
			
			
			return fixedName;
		}
	} 
}
