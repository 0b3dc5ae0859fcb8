/*
 * Moves a projectile along direction each frame. Any collision deactivates it and clears direction
 * and instancer so it can be reused. A "Player"-tagged object not named by instancer also takes 15
 * damage and shows a hit particle.
 */
using UnityEngine;

public class Fireball : MonoBehaviour
{
    /// <summary>
    /// Compared with the hit object's name so a blade is not hit by its own fireball.
    /// </summary>
    public string instancer;
    public Vector3 direction = Vector3.zero;
    public float speed = 45;


    /// <summary>
    /// Moves at speed units per second along direction. A zero direction leaves the fireball
    /// at rest.
    /// </summary>
    void LateUpdate()
    {
        if (direction != Vector3.zero)
            transform.position += direction * (speed * Time.deltaTime);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Player" && instancer != collision.transform.name)
        {
            Debug.Log("test");
            collision.transform.GetComponent<BladeController>().SetHealth(-15);
            collision.transform.GetComponent<BladeController>().HitParticle(collision.contacts[0].point);
            gameObject.SetActive(false);
            direction = Vector3.zero;
            // Cleared so a reused fireball does not carry over the previous shooter.
            instancer = null;
        }
        else
        {
            gameObject.SetActive(false);
            direction = Vector3.zero;
            instancer = null;
        }
    }
}
