/*
 * Releases the car's driver as soon as this object's collider hits anything.
 */
using UnityEngine;

public class HeadCollisionScript : MonoBehaviour
{
    public GameObject car;

    void OnCollisionEnter2D(Collision2D collision)
    {
        car.GetComponent<CarScript>().ReleaseCharacter();
    }
}
