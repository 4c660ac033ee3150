/*
 * Lasts through seven collisions, and on the eighth it spawns spawnPrefab at its pose and destroys
 * itself.
 */
using UnityEngine;

public class CowScript : MonoBehaviour {
    int collisionCount = 0;
    public GameObject spawnPrefab;

    void OnCollisionEnter2D()
    {
        // Emulate Hit points
        if (++collisionCount > 7)
        {
            Instantiate(spawnPrefab, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
