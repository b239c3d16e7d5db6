/*
 * Asset describing one race level: a weighted block list, an optional fixed order of indices into
 * it, start and end blocks, render environment settings, and extra objects to instantiate.
 * LevelSpawner reads all of these during Setup. A missing start block is replaced by a random one,
 * and a missing end block makes the race open-ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class RaceLevelDesign : ScriptableObject
{
	public List<RaceLevelBlockData> Blocks = new List<RaceLevelBlockData>();
	/// <summary>
	/// Each value indexes Blocks, and one out-of-range value causes the whole order to be ignored.
	/// </summary>
	public List<int> SpawnOrder = new List<int>();

	public RaceLevelBlock Start;
	public RaceLevelBlock End;

	public EnvironmentEffects Effects;

	[Serializable]
	public class EnvironmentEffects
	{
		public bool UseFog;

		public Color FogColor;
		public FogMode FogMode = FogMode.Linear;
		public float StartDistance = 40;
		public float EndDistance = 60;
		public float Density = 0.1f;

		public Material Skybox;

		public bool CustomAmbient;
		public AmbientMode AmbientMode;
		public float AmbientIntensity = 1f;
		public Color AmbientSkyColor;
		public Color AmbientEquatorColor;
		public Color AmbientGroundColor;

		/// <summary>
		/// Fog settings are always written, but the skybox is replaced only when one is assigned.
		/// The ambient values apply only when CustomAmbient is set and the chosen mode is not
		/// Custom.
		/// </summary>
		public void ApplyEnvironmentals()
		{
			RenderSettings.fog = UseFog;
			RenderSettings.fogColor = FogColor;
			RenderSettings.fogMode = FogMode;
			RenderSettings.fogStartDistance = StartDistance;
			RenderSettings.fogEndDistance = EndDistance;
			RenderSettings.fogDensity = Density;

			if (Skybox)
				RenderSettings.skybox = Skybox;

			if (CustomAmbient && AmbientMode != AmbientMode.Custom)
			{
				RenderSettings.ambientMode = AmbientMode;
				RenderSettings.ambientIntensity = AmbientIntensity;
				RenderSettings.ambientSkyColor = AmbientSkyColor;
				RenderSettings.ambientEquatorColor = AmbientEquatorColor;
				RenderSettings.ambientGroundColor = AmbientGroundColor;
			}
		}
	}

	[Serializable]
	public class AdditionalObjects
	{
		public bool FollowTarget;
		public GameObject AddGameobject;

		/// <summary>
		/// True only for an entry with an assigned object, so Setup skips empty or null slots.
		/// </summary>
		public static implicit operator bool(AdditionalObjects foo)
		{
			if (foo == null)
				return false;

			if (!foo.AddGameobject)
				return false;
		
			return true;
		}
	}

	public List<AdditionalObjects> Additionals = new List<AdditionalObjects>();
}
