/*
 * Base class for pickups. When something tagged "Player", or any of its ancestors, enters the
 * trigger, the pickup disables further hits, plays its first child's animation or destroys itself,
 * and calls OnCollected. During the animation it slides toward the car's chassis.
 */
using UnityEngine;

abstract public class CollectableScript : MonoBehaviour
{
    CarScript vehicle;
    Vector3 position;
    float length;
    float passed;
    public LevelManager levelManager;

    #region MonoBehaviour callbacks

    //Called when a collider within the coin trigger volume collides with the coin
    void OnTriggerEnter2D(Collider2D other)
    {
        // The local variable shadows the component's transform, which is why the pickup's own
        // transform is written this.transform. The loop walks up from the hit collider until it
        // finds a "Player" tag.
        Transform transform = other.transform;
        while (transform != null)
        {
            if (transform.CompareTag("Player"))
            {

                // Removing the collider stops the trigger from firing again while the animation
                // plays.
                Destroy(GetComponent<Collider2D>());

                Animation animation = this.transform.GetChild(0).GetComponent<Animation>();

                if (animation != null)
                {
                    // A null result, when the tagged object has no CarScript, plays the animation
                    // without moving the pickup.
                    vehicle = transform.gameObject.GetComponent<CarScript>();
                    animation.Play();
                    this.length = animation.clip.length;
                    this.position = this.transform.position;
                }
                else
                {
                    Destroy(gameObject);
                }

                OnCollected(transform.gameObject);
                break;
            }
            transform = transform.parent;
        }
    }

    void LateUpdate()
    {
        if (vehicle != null)
        {
            passed += Time.deltaTime;
            // Moves linearly from the pickup point toward the moving chassis center. It reaches
            // the center when the elapsed time equals the clip length.
            float ratio = passed / length;
            transform.position = position + (vehicle.chassisCenter - position) * ratio;
        }
    }

    #endregion
    abstract public void OnCollected(GameObject player);
}
