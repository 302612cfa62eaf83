/*
 * An object pool of coin and trail effect objects kept inactive under m_Root. CreateCache fills
 * both queues from prefabs in Resources, spreading the work over frames. The Get methods dequeue
 * an object, activate it, and return null when the queue is empty. The Return methods deactivate
 * an object, reparent it and enqueue it for reuse.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ItemEffect_Buffer : MonoBehaviour
{
    /// <summary>
    /// This value only sets the initial capacity of the queues; a Queue grows past it, so it does
    /// not limit the pool size.
    /// </summary>
    private const int MAX_CAPACITY = 300;
    private const int MAX_FIRST_COIN_NUM = 150;
    
    [SerializeField]
    private Transform m_Root;

    private Queue<GameObject> m_Trail_Queue = new Queue<GameObject>(MAX_CAPACITY);
    private Queue<GameObject> m_Coin_Queue = new Queue<GameObject>(MAX_CAPACITY);

    void Start()
    {
    }

    /// <summary>
    /// GtFNgðpµÜ·.
    /// </summary>
    IEnumerator CreateCache()
    {
        var trail_prefab = Resources.Load("Effects/Item/Coin2DTrail");
        var coin_prefab = Resources.Load("Effects/Item/Coin");

        // The coroutine yields after each object, so creating 150 of each kind spans 300 frames.
        for (int i = 0; i < MAX_FIRST_COIN_NUM; ++i)
        {
            var trail = Instantiate(trail_prefab) as GameObject;
            m_Trail_Queue.Enqueue(trail);
            trail.SetActive(false);
            trail.transform.parent = m_Root;
            yield return null;

            var coin = Instantiate(coin_prefab) as GameObject;
            m_Coin_Queue.Enqueue(coin);
            coin.SetActive(false);
            coin.transform.parent = m_Root;
            yield return null;
        }
    }

    // GtFNg¶¬
    public GameObject GetCoin()
    {
        if (m_Coin_Queue.Count == 0)
        {
            return null;
        }

        GameObject ret = m_Coin_Queue.Dequeue();
        ret.SetActive(true);
        return ret;
    }

    public GameObject GetTrail()
    {
        if (m_Trail_Queue.Count == 0)
        {
            return null;
        }

        GameObject ret = m_Trail_Queue.Dequeue();
        ret.SetActive(true);
        return ret;
    }

    // GtFNgÌÔp
    public void ReturnCoin(GameObject coin)
    {
        // Returning the same object twice enqueues it twice, and two later Get calls would then
        // return that one object.
        coin.SetActive(false);
        coin.transform.parent = m_Root;
        m_Coin_Queue.Enqueue(coin);
    }

    public void ReturnTrail(GameObject trail)
    {
        trail.SetActive(false);
        trail.transform.parent = m_Root;
        m_Trail_Queue.Enqueue(trail);
    }
}
