/*
 * Spawns bursts of colored powder puffs around a center point and keeps them in a pool of at most
 * 50 instances. Spawn builds a random velocity and spin for each puff, then hands a setup callback
 * to the pool's Add, which instantiates the prefab and runs the callback before the puff is
 * stored. Each puff reports back through PowderDisappeared, which removes it from the pool. Fly
 * forwards to every pooled puff, and Initialize destroys them all and resets the sound counter.
 * Awake must run before Spawn, since it creates the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GouseiMagicalPowderSpawner : MonoBehaviour {

    [SerializeField]
    private GouseiMagicalPowder powderPrefab;

    [SerializeField]
    private int spawnCountAtOnce = 5;

    [SerializeField]
    private float spawningRadius = 10;

    [SerializeField]
    private float averageVelocity = 10.0f;

    [SerializeField]
    private float averageAngularVelocity = 10.0f;

    [SerializeField]
    private float averageScaleDuration = 3.0f;

    [SerializeField]
    private float drag = 1.0f;

    [SerializeField]
    private float minSpriteObjectScale = 1.0f;

    [SerializeField]
    private float maxSpriteObjectScale = 25.0f;

    /// <summary>
    /// Scales how much of the caller's velocity each puff inherits; 0 makes puffs ignore it.
    /// </summary>
    [SerializeField]
    private float inertiaPower = 1.0f;

    public Transform spawnerCenter;

    [SerializeField]
    private Transform blackhole;

    [SerializeField]
    private LayerMaskDef cameraLayer;

    /// <summary>
    /// Pool capped at 50 instances: below the cap each Add instantiates a new one, at the cap it
    /// replaces an existing one with a new one in round-robin order.
    /// </summary>
    public class GouseiMagicalPowderRingList {
        private const int maxListCount = 50;

        private List<GouseiMagicalPowder> list;
        private GouseiMagicalPowder prefab;
        /// <summary>
        /// Counts every Add and is never lowered by Remove, so once the cap is reached the replaced
        /// slot comes from this running count, not from the list size.
        /// </summary>
        private int currentIndex;

        public GouseiMagicalPowderRingList(GouseiMagicalPowder prefab) {
            this.list = new List<GouseiMagicalPowder>(maxListCount);
            this.prefab = prefab;
        }

        /// <summary>
        /// Below the cap the callback runs before the instance joins the list; at the cap the old
        /// occupant's game object is destroyed and the new instance takes its slot.
        /// </summary>
        public void Add(System.Action<GouseiMagicalPowder> applyToInstance) {
            if (list.Count < maxListCount) {
                GouseiMagicalPowder instance = Object.Instantiate(prefab) as GouseiMagicalPowder;
                if (applyToInstance != null) {
                    applyToInstance(instance);
                }
                list.Add(instance);
            } else {
                // currentIndex keeps counting past the cap, and the modulo wraps it, e.g. the 53rd
                // Add replaces slot 52 % 50 = 2 with a fresh puff.
                int slot = currentIndex % maxListCount;
                Destroy(list[slot].gameObject);
                GouseiMagicalPowder instance = Object.Instantiate(prefab) as GouseiMagicalPowder;
                list[slot] = instance;
                applyToInstance(instance);
            }

            currentIndex++;
        }

        public void Remove(GouseiMagicalPowder instance) {
            list.Remove(instance);
        }

        public void ForEach(System.Action<GouseiMagicalPowder> proc) {
            list.ForEach(proc);
        }

        /// <summary>
        /// Destroys every pooled game object and resets the counter, so the next 50 Adds
        /// instantiate again instead of replacing.
        /// </summary>
        public void Clear() {
            list.ForEach(p => Destroy(p.gameObject));
            list.Clear();
            list = new List<GouseiMagicalPowder>(maxListCount);
            currentIndex = 0;
        }

        public int Count() {
            if (list != null) {
                return list.Count;
            }

            return 0;
        }
    }

    private GouseiMagicalPowderRingList spawnedPowders;
    private const int maxSoundCount = 5;
    private const float soundIntervalSeconds = 0.5f;
    private int currentSoundPlayingCount;

    private void Awake() {
        spawnedPowders = new GouseiMagicalPowderRingList(powderPrefab);
    }

    public void Initialize() {
        DestroyAll();
        currentSoundPlayingCount = 0;
    }

    public void Spawn(float power, Vector3 parentVelocity, Color color) {
        float aspect = (float)Screen.width / (float)Screen.height;
        // Pool size before this burst, used to name the puffs in sequence: with 7 pooled and 5 per
        // burst, the new ones are named 7 to 11.
        int current = spawnedPowders.Count();

        for (int i = 0; i < spawnCountAtOnce; ++i) {
            // Each axis draws its own random angle, so the direction is not a unit vector. The y
            // part is divided by the screen aspect, which on a 16:9 screen scales vertical speed
            // by 9/16. The random factor of 1 to 2 scales only the random part, and the inherited
            // velocity is added on top.
            Vector3 velocity = inertiaPower * parentVelocity + averageVelocity * Random.Range(1.0f, 2.0f) * new Vector3(
                    Mathf.Cos(Random.Range(0.0f, 2.0f * Mathf.PI)),
                    Mathf.Sin(Random.Range(0.0f, 2.0f * Mathf.PI)) / aspect,
                    0f);
            // Spin is only about z, with a size of up to 5 times averageAngularVelocity and a
            // random sign.
            Vector3 anglarVelocity = averageAngularVelocity * Random.Range(0.0f, 5.0f) * new Vector3(0f, 0f, Random.Range(-1.0f, 1.0f));

            spawnedPowders.Add(instance => {
                instance.transform.parent = transform;
                // power is clamped to 0..1 and blends between the min and max scale; power 0.5
                // with the defaults 1 and 25 gives 13.
                instance.transform.localScale = Mathf.Lerp(minSpriteObjectScale, 
                    maxSpriteObjectScale, Mathf.Clamp01(power)) * Vector3.one;
                instance.rigidbody.velocity = velocity;
                instance.rigidbody.angularVelocity = anglarVelocity;
                instance.friction = drag;
                float sqrMagnitudeOfVelocity = velocity.sqrMagnitude;
                // Offsets the start along the velocity by spawningRadius divided by speed, so
                // faster puffs start nearer the center: radius 10 and speed 20 put the puff 0.5
                // units out.
                instance.transform.position = spawnerCenter.position + spawningRadius * velocity / sqrMagnitudeOfVelocity;
                instance.endSize *= Random.Range(1.0f, 2.0f);
                instance.scaleDuration = averageScaleDuration;
                instance.blackhole = blackhole;
                // Lets each puff remove itself from the pool when it disappears.
                instance.PowderDisappeared += OnPowderDisappeared;

                var batHandler = instance.GetComponentInChildren<exSprite>();
                batHandler.color = color;
                instance.gameObject.SetLayer(cameraLayer.ToString());

                instance.name = (current + i).ToString();
            });
        }

        // The coroutine raises the counter and nothing in this class lowers it except Initialize,
        // so after the first burst's sound no further sound starts until Initialize runs.
        if (currentSoundPlayingCount == 0) {
            StartCoroutine(PlaySoundCoroutine());
        }
    }

    public void Fly() {
        spawnedPowders.ForEach(p => p.Fly());
    }

    void OnPowderDisappeared(GouseiMagicalPowder powder) {
        spawnedPowders.Remove(powder);
    }

    void DestroyAll() {
        if (spawnedPowders != null) {
            spawnedPowders.Clear();
        }
    }

    /// <summary>
    /// Plays one sound and counts it, then waits soundIntervalSeconds before ending; once the
    /// counter reaches maxSoundCount it does nothing.
    /// </summary>
    IEnumerator PlaySoundCoroutine() {
        if (currentSoundPlayingCount < maxSoundCount) {
            Sounds.I.PlayUISE(Sounds.I.UISEParameter.GouseiMagicalPowder, 1f, 1f);
            currentSoundPlayingCount++;

            yield return new WaitForSeconds(soundIntervalSeconds);
        }
    }
}
