using UnityEngine;

/// <summary>
/// Starts the fight when the fight scene has loaded.
/// </summary>
public class FightStart : MonoBehaviour
{
    void Start()
    {
        GameManager.instance.StartGame();
    }
}
