using UnityEngine;

/// <summary>
/// Turns its object by rotationSpeed degrees per second while enabled.
/// </summary>
public class SpinAnimation : MonoBehaviour
{
    public Vector3 rotationSpeed;

    void Update()
    {
        transform.Rotate(rotationSpeed * Time.deltaTime);
    }
}
