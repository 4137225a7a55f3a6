/*
 * At start, places count copies of housePrefab, each with a random position, heading and size.
 */
using UnityEngine;

public class CreateHouses : MonoBehaviour {
    public Transform housePrefab;
    public float worldSize = 20;
    public int count = 20;

    void Start () {
        for (int i = 0; i < count; i++)
        {
            // Random.value lies in 0..1, so with worldSize 20 both x and z fall within -10..10,
            // while y stays 0.
            Vector3 location = new Vector3((Random.value - 0.5f) * worldSize, 0, (Random.value - 0.5f) * worldSize);
            Transform house = Instantiate(housePrefab, location, Quaternion.Euler(0, Random.value * 360, 0));
            // Width and depth range 1..3 and height 0.2..2.2.
            house.localScale = new Vector3(Random.value * 2 + 1, Random.value * 2 + 0.2f, Random.value * 2 + 1);
        }
    }

    void Update () {
	
	}
}
