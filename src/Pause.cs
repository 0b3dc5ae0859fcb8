using UnityEngine;

public class Pause : MonoBehaviour
{
    // 0 in the menu, 2 once a fight has ended.
    public static int state;
}
