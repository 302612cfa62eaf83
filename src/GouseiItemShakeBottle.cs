/*
 * Fills a bottle with physics models of the chosen items and throws them about on demand.
 * SpawnItems starts a coroutine that thins the item counts to roughly maxModelCount models and
 * spawns one every spawningInterval, cycling through the spawn points. Each model gets a Rigidbody
 * falling at initialVelocity with random spin, and plays a collision sound scaled by impact speed.
 * Punch scatters all spawned models with random velocities, Shake passes to the bottle swinger,
 * and Init resets the powder spawner and destroys every spawned model.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GouseiItemShakeBottle : MonoBehaviour
{
	private const int maxModelCount = 25;

	private const float spawningInterval = 0.01f;

	private const int collisionSoundInterval = 3;

	private const float collisionSoundMaxDuration = 1.5f;

	[SerializeField]
	private Vector3 modelScale = Vector3.one;

	[SerializeField]
	private Transform[] itemSpawningPosition;

	private int currentSpawingIndex = 0;

	[SerializeField]
	private float initialVelocity = 20;

	[SerializeField]
	private ItemMaterial itemMaterialPrefab;

	[SerializeField]
	private GouseiItemShakeBottleSwinger bottleSwinger;

	[SerializeField]
	private GouseiMagicalPowderSpawner powderSpawner;

	[SerializeField]
	private float punchVelocity = 10.0f;

	[SerializeField]
	private float punchAngluerVelocity = 100.0f;

	/// <summary>
	/// Created lazily on the first spawn, so DestroyAll and Punch do nothing before that.
	/// </summary>
	private List<GameObject> spawnedObjects;

	public void Init()
	{
		powderSpawner.Initialize();

		DestroyAll();
	}

	public void SpawnItems(Dictionary<ItemModel, int> itemsList)
	{
		StartCoroutine(SpawnItemsImpl(itemsList));
	}

	public void SpawnPowder(float power, Vector3 parentVelocity, Color color)
	{
		powderSpawner.Spawn(power, parentVelocity, color);
	}

	private IEnumerator SpawnItemsImpl(Dictionary<ItemModel, int> itemsList)
	{
		if (spawnedObjects == null)
			spawnedObjects = new List<GameObject>();

		var averaged = GetItemsWithAveragedCount(itemsList);

		foreach (var itemModel in averaged.Keys)
		{
			var count = averaged[itemModel];

			for (int i = 0; i < count; ++i)
			{
				var spawned = Spawn(itemModel);

				spawnedObjects.Add(spawned.gameObject);

				yield return new WaitForSeconds(spawningInterval);
			}
		}
	}

	private Dictionary<ItemModel, int> GetItemsWithAveragedCount(Dictionary<ItemModel, int> itemsList)
	{
		var total = 0;

		foreach (var count in itemsList.Values)
		{
			total += count;
		}

		if (total <= maxModelCount)
		{
			return new Dictionary<ItemModel, int>(itemsList);
		}

		var coefficient = maxModelCount / (float)total;

		var averaged = new Dictionary<ItemModel, int>();

		foreach (var itemModel in itemsList.Keys)
		{
			// Each count is scaled by 25/total and rounded up, so the sum can exceed 25. For
			// example, {A:30, B:20} gives 15 and 10, but three items of 10 each give 9 apiece, 27
			// in all.
			averaged.Add(itemModel, Mathf.CeilToInt(itemsList[itemModel] * coefficient));
		}

		return averaged;
	}

	private ItemMaterial Spawn(ItemModel itemModel)
	{
		var spawned = (ItemMaterial)Instantiate(itemMaterialPrefab);

		spawned.MaterialType = itemModel.GetMaterialType();
		spawned.Rarity = itemModel.GetRarity();
		spawned.RegistLayer(LayerMaskDef.GUIModel);
		spawned.SetOnCollidedDelegate(obj => {
			// The float squared speed selects the float overload below, which plays one sound per
			// collision.
			PlayCollisionSound(obj.GetComponent<Rigidbody>().velocity.sqrMagnitude);
		});

		// Parents the model under the current spawn point at its origin. currentSpawingIndex then
		// advances and wraps back to the first point.
		spawned.transform.parent = itemSpawningPosition[currentSpawingIndex];
		spawned.transform.localPosition = Vector3.zero;
		spawned.transform.localScale = modelScale;

		spawned.Commit();

		var rigidbody = spawned.gameObject.AddComponent<Rigidbody>();

		rigidbody.velocity = new Vector3(0, -initialVelocity, 0);
		rigidbody.angularVelocity = new Vector3(Random.Range(-100.0f, 100.0f), Random.Range(-100.0f, 100.0f), Random.Range(-100.0f, 100.0f));
		rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;

		currentSpawingIndex = (currentSpawingIndex + 1) % itemSpawningPosition.Length;

		return spawned;
	}

	public void Shake(float power)
	{
		bottleSwinger.Shake(power);
	}

	private void DestroyAll()
	{
		if (spawnedObjects == null)
			return;

		spawnedObjects.ForEach(e => Destroy(e));
		spawnedObjects.Clear();
	}

	public void Punch(float power)
	{
		if (spawnedObjects == null)
			return;

		var vel = power * punchVelocity;
		var ang = power * punchAngluerVelocity;

		// Each axis draws its own speed in ±power·punchVelocity. With power 0.5 and punchVelocity
		// 10, every component lies between −5 and 5.
		spawnedObjects.ForEach(e => e.rigidbody.velocity = new Vector3(Random.Range(-vel, vel), Random.Range(-vel, vel), Random.Range(-vel, vel)));
		spawnedObjects.ForEach(e => e.rigidbody.angularVelocity = new Vector3(Random.Range(-ang, ang), Random.Range(-ang, ang), Random.Range(-ang, ang)));
	}

	private IEnumerator PlayCollisionSound(int count)
	{
		var elapsed = 0.0f;

		for (int i = 0; i <= count / collisionSoundInterval; ++i)
		{
			if (elapsed > collisionSoundMaxDuration)
				yield break;

			Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GouseiCollision, 1.0f, 1.0f);
			yield return new WaitForSeconds(0.1f);

			elapsed += Time.deltaTime;
		}
	}

	private void PlayCollisionSound(float velocity)
	{
		// Volume is squared speed over 100, capped at 1. Below 0.25, which is a speed under 5, no
		// sound plays; a speed of 8 gives 64/100 = 0.64.
		var volume = Mathf.Clamp01(velocity / 100.0f);

		if (volume < 0.25f)
			return;
		
		Singleton<Sounds>.I.m_SEPlayer.volume = volume;
		Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GouseiCollision, volume, Random.Range(0.5f, collisionSoundMaxDuration));
	}

	private void OnGUI()
	{
	}
}
