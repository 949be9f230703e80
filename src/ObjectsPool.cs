/*
 * Reuses GameObjects keyed by name. Spawn takes an inactive object from pooled or instantiates a
 * new child, and records it in borrowed. ReturnItem deactivates the object and moves it back to
 * pooled. An optional destruction timer returns the object after a delay, and timers holds that
 * coroutine per object so an early return can cancel it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ObjectsPool : MonoBehaviour
{
    public static ObjectsPool instance;
    private void Awake()
    {
        instance = this;
    }


    public int pooledItems;
    public Dictionary<string, List<GameObject>> pooled = new Dictionary<string, List<GameObject>>();

    public Dictionary<string, List<GameObject>> borrowed = new Dictionary<string, List<GameObject>>();

    Dictionary<GameObject, Coroutine> timers = new Dictionary<GameObject, Coroutine>();

    public GameObject Spawn(
        GameObject go,
        Vector3 position,
        Quaternion rotation,
        float destructionTimer = 0f,
        bool effect = false)
    {

        // When nothing is pooled, a new copy is created under the pool's transform and listed in
        // borrowed; BorrowItem has already listed a reused object.
        GameObject obj = BorrowItem(go.name);
        // A new copy is made only when the name has no pooled object available.
        if (obj == null)
        {
            obj = Instantiate(go, this.transform);

            if (borrowed.ContainsKey(go.name))
                borrowed[go.name].Add(obj);
            else
                borrowed.Add(go.name, new List<GameObject>() { obj });
        }


        // Instantiate appends "(Clone)" to the name. Without this rename, ReturnItem would look up
        // a key that does not match the prefab's.
        obj.name = go.name;

        obj.transform.position = position;
        obj.transform.rotation = rotation;


        // A timer of zero or less leaves the object out until ReturnItem is called directly.
        if (destructionTimer > 0)
            timers[obj] = StartCoroutine(SelfDestruct(obj, destructionTimer));


        if (effect)
        {
            // Play is called on every child ParticleSystem and AudioSource of the spawned object.
            ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
            AudioSource[] audios = obj.GetComponentsInChildren<AudioSource>();

            foreach (ParticleSystem particle in particles)
                particle.Play();

            foreach (AudioSource audio in audios)
                audio.Play();
        }


        return obj;
    }

    IEnumerator SelfDestruct(GameObject go, float timer)
    {
        yield return new WaitForSeconds(timer);
        timers.Remove(go);
        ReturnItem(go);
    }

    public GameObject BorrowItem(string name)
    {
        if (!pooled.ContainsKey(name))
            return null;
        if (pooled[name].Count == 0)
            return null;

        int index = 0;
        // The first pooled entry is reused, and it is removed from pooled only after it is
        // recorded as borrowed.
        GameObject gameObject = pooled[name][index];


        if (borrowed.ContainsKey(name))
            borrowed[name].Add(gameObject);
        else
            borrowed.Add(name, new List<GameObject>() { gameObject });

        gameObject.SetActive(true);

        pooled[name].RemoveAt(index);
        return gameObject;

    }   
    
    public void ReturnItem(GameObject item)
    {
        // An early return stops the object's timer, so it cannot return the object once reused.
        if (timers.TryGetValue(item, out Coroutine timer))
        {
            StopCoroutine(timer);
            timers.Remove(item);
        }

        if (!borrowed.ContainsKey(item.name))
        {
            // An unknown item is still pooled and deactivated below, and only the error is logged.
            Debug.LogError(item.name + " was not borrowed to return!");
        }
        else
        {
            borrowed[item.name].Remove(item);
        }





        if (pooled.ContainsKey(item.name))
        {
            // A second return of the same object logs an error and does not add a duplicate, so
            // the object cannot be handed out twice.
            if (pooled[item.name].Contains(item))
                Debug.LogError("Already returned!");
            else
            {
                pooled[item.name].Add(item);
            }
        }
        else
        {
            pooled.Add(item.name, new List<GameObject>() { item });
        }

        item.SetActive(false);
    }
}
