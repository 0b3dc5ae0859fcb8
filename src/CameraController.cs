/*
 * Moves the camera after the player's blade. Nothing happens until Init finds the first child of
 * "Blades", so Init must run before Update can follow it.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

    private Transform player;
    private BladeController bPlayer;
    private Transform enemy;

    public Vector3 desiredPosition;
    public Vector3 offset = new Vector3(0.0f, 30f, -25f);
    public Vector3 axis = Vector3.up;
    public float radius = 15.0f;
    public float radiusSpeed = 0.5f;
    public float rotationSpeed = 80.0f;

    public void Init()
    {
        player = GameObject.Find("Blades").transform.GetChild(0);
        bPlayer = player.GetComponent<BladeController>();
        // Puts the camera radius units from the player along its current direction: a camera at
        // (0,0,30) with the player at the origin moves to (0,0,15).
        transform.position = (transform.position - player.position).normalized * radius + player.position;
    }

    void Update()
    {
        if (player != null)
        {
           
            desiredPosition = (transform.position - player.position).normalized * radius + player.position;

            // Close-up uses a quarter of the offset and a fast blend of 18 per second.
            if (bPlayer.closeup)
            {
                desiredPosition = player.position + offset * 0.25f;
                transform.position = Vector3.Lerp(transform.position, desiredPosition, 18f * Time.deltaTime);
            }
            else
            {
                // The offset scales with the distance to the arena times 0.025, clamped to
                // 0.25..0.75. A distance of 20 gives 0.5, so the offset becomes (0,15,-12.5).
                desiredPosition = player.position + offset * Mathf.Clamp(Vector3.Distance(player.position, GameManager.instance._Arena.position) * 0.025f, 0.25f, 0.75f);
                transform.position = Vector3.Lerp(transform.position, desiredPosition, 2f * Time.deltaTime);
            }
        }
    }

}
