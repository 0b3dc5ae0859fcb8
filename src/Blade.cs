using System;

/// <summary>
/// One top: its name, part indices and state. A class, so the workshop, the enemy list and the
/// tournament share the same objects.
/// </summary>
[Serializable]
public class Blade
{
    public string name;
    public int collider;
    public int spinner;
    public int body;
    public int type;
    public int waypoint;
    // 1 = owned.
    public int purchased;
    public bool player;
    public bool eliminated;
}
