/*
 * A singleton that loads the battle map under its own transform and clamps positions to the map.
 * On the first battle, SetUpStage loads a bundled map and lightmap from Resources and calls
 * onComplete before it returns. Otherwise it loads the map through ResourceManager and reassigns
 * shaders by name in the callback. It then applies the lightmap according to BattleData and calls
 * onComplete. ClampPosition reads mapParam, which is set during setup, so it needs setup to have
 * finished. Three clamps exist: a box from MapParameter, a camera sphere from BattleData, and a
 * fixed square of ±9.5.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class Stage : Singleton<Stage>
{
	private const float X_MIN = -9.5f;
	private const float X_MAX = 9.5f;
	private const float Z_MIN = -9.5f;
	private const float Z_MAX = 9.5f;

	/// <summary>
	/// カメラの移動範囲。
	/// </summary>
	private Sphere m_MapSphere;

    LightMapController lightMapCtrl;

    public MapParameter mapParam = null;

	public BoxCollider[] wallCollider = new BoxCollider[4];

    protected override void Initialize()
    {
        // The light map controller is taken from the same GameObject.
        this.lightMapCtrl = this.GetComponent<LightMapController>();
    }

	public static readonly string OPTIMIZED_TERRAIN_SHADING	= "Brarovik/OptimizedTerrainUnlit";
	public static readonly string UNLIT_TEXTURE				= "Unlit/Texture";
	public static readonly string PARTICLES_ALPHA_BLENDED_PREMULTIPLY = "Particles/Alpha Blended Premultiply";

	private GameObject stageobject_root;

    public void SetUpStage( Action onComplete)
    {
		var mapPath = Singleton<BattleManager>.I.BattleData.MapPath;
		var mapVersion = Singleton<BattleManager>.I.BattleData.MapVersion;
		// The sphere is copied here, and the camera clamps use this copy.
		m_MapSphere = Singleton<BattleManager>.I.BattleData.MapSphere;
		
		if (Singleton<DataTransferManager>.I.IsFirstBattle) {
			var map_res = Resources.Load("Map/map_op");
			GameObject stage_loaded = Instantiate(map_res) as GameObject;
			stage_loaded.transform.parent = this.transform;

			// set stage object.
			stageobject_root = stage_loaded;

			// map start position
			mapParam = this.transform.GetComponentInChildren<MapParameter>();

			// Load LightMap
			string lightmapPath= "Map/map_op_LightmapFar-0";
			Texture2D lightmap = Resources.Load(lightmapPath) as Texture2D;
			if ( lightmap != null ) {
				this.lightMapCtrl.UpdateLightmap(lightmap);
			}

			// In this branch, onComplete runs before SetUpStage returns; in the other branch it
			// runs later, in the load callback.
			onComplete();
			return;
		}
		
		var commands = new List<LoadCommand>();
		commands.Add(new LoadCommand(mapPath, mapVersion));
		
		// The loaded holders are indexed by mapPath, the same key as the load command.
		Singleton<ResourceManager>.I.Load(commands, (holders) => {
			var stage_loaded = Instantiate(holders[mapPath].Resource) as GameObject;
			stage_loaded.transform.parent = this.transform;

			// Shaderのレンダリング落ちを防ぐためにShaderを差し替え
			var opt_shader = Shader.Find(OPTIMIZED_TERRAIN_SHADING);
			var unlit_shader = Shader.Find(UNLIT_TEXTURE);
			var particle_shader = Shader.Find(PARTICLES_ALPHA_BLENDED_PREMULTIPLY);

			// Only materials whose shader name matches exactly are reassigned; null material slots
			// are skipped. Because sharedMaterials is used, the change applies to the material
			// objects themselves.
			foreach( var renderer in stage_loaded.transform.GetComponentsInChildren<MeshRenderer>()){
				foreach(var material in renderer.sharedMaterials ){
					if( material == null ){
						continue;
					}
					if( material.shader.name == OPTIMIZED_TERRAIN_SHADING ){
						material.shader = opt_shader;
					} else if( material.shader.name == UNLIT_TEXTURE ){
						material.shader = unlit_shader;
					}
				}
			}

			foreach( var ps in stage_loaded.transform.GetComponentsInChildren<ParticleSystem>()){
				// Particle materials are checked only for the premultiplied blend shader.
				foreach(var material in ps.renderer.sharedMaterials ){
					if( material == null ){
						continue;
					}
					if( material.shader.name == PARTICLES_ALPHA_BLENDED_PREMULTIPLY ){
						material.shader = particle_shader;
					}
				}
			}

			if (Singleton<BattleManager>.I.BattleData.LightMap != LIGHT_MAP.NONE) {
				// Loadする前にMapが存在しているか確認してからLightMapをLoadする
				var lightMapPath = mapPath + "_LightmapFar-0";
				// The lightmap name comes from the map path: "maps/a" looks for
				// "maps/a_LightmapFar-0" inside the same holder.
				if (holders[mapPath].Contains(lightMapPath)) {
					// Mapに紐づいたLightMapを取得し反映
					var lightmap = holders [mapPath].Load (lightMapPath) as Texture2D;
					Debug.Log ("Load LightMap:" + lightmap);
					// A copy of the loaded texture is made, and it is the copy that is handed to
					// the controller.
					var lightMap2 = Instantiate (lightmap) as Texture2D;
					this.lightMapCtrl.UpdateLightmap (lightMap2);
				} else {
					Debug.LogError("Map:" + mapPath + " doesn't have light map.");
				}
			} else {
				// When BattleData requests no lightmap, the controller's call without arguments is
				// used.
				this.lightMapCtrl.UpdateLightmap( );
			}

			// set stage object.
			stageobject_root = stage_loaded;

			// map start position
			mapParam = this.transform.GetComponentInChildren<MapParameter>( );

			onComplete();
		}, null, null);
    }

    public Vector3 ClampPosition(Vector3 position)
    {
        // Half of mapSize in each direction: (20,0,20) gives a box from (-10,0,-10) to (10,0,10),
        // and y is forced to 0. The method throws if mapParam is still null.
        Vector3 minPosition = this.mapParam.mapSize * -0.5f;
        Vector3 maxPosition = this.mapParam.mapSize * 0.5f;

        position = Vector3.Min(position, maxPosition);
        position = Vector3.Max(position, minPosition);

        return position;
    }

	/// <summary>
	/// カメラの位置を与えられた座標で収まるように書き換えます。
	/// </summary>
	/// <returns>何かしらの書き換えがあったらtrue</returns>
	/// <param name="position">カメラの位置。</param>
	public bool TryClampCameraPosition(ref Vector3 position)
	{
		var clamp = ClampCameraPosition(position);
		// Unity's Vector3 equality treats nearly equal vectors as equal, so a very small
		// correction reports false and leaves position unchanged.
		if (clamp == position) {
			return false;
		} else {
			position = clamp;
			return true;
		}
	}

	/// <summary>
	/// カメラの位置を移動範囲内に収めます。
	/// </summary>
	/// <param name="position">カメラの位置。</param>
	public Vector3 ClampCameraPosition(Vector3 position)
	{
		var sphere = m_MapSphere;
		// A radius of zero or less disables clamping. An outside point is moved toward the center
		// by its excess distance: center at the origin, radius 10 and point (0,0,15) give a
		// distance of 15, a move of 5, and a result of (0,0,10).
		if (sphere.radius > 0f && !sphere.Contains(position)) {
			var dist = Vector3.Distance(sphere.center, position);
			return position + (sphere.center - position).normalized * (dist - sphere.radius);
		} else {
			return position;
		}
	}

    public void SetActiveStage(bool flag)
    {
        // The root is false both before setup and after the object has been destroyed, and then
        // nothing happens.
        if ( this.stageobject_root ) 
        {
			this.stageobject_root.SetActive( flag );
        }
    }

	public Vector3 ClampPoint(Vector3 pos, float offset = 0)
	{
		// The offset shrinks both sides: an offset of 1 limits x and z to -8.5 through 8.5, and y
		// is left unchanged.
		pos.x = Mathf.Clamp(pos.x, X_MIN + offset, X_MAX - offset);
		pos.z = Mathf.Clamp(pos.z, Z_MIN + offset, Z_MAX - offset);
		return pos;
	}
}
