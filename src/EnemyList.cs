/*
 * Builds in Awake a fixed roster of opponent blades, each a name plus three part indices for
 * collider, spinner and body. MainMenu reads this list from the main camera's EnemyList and picks
 * an entry by the saved arena number. It then uses that entry's collider value to choose the
 * opponent's spirit model.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyList : MonoBehaviour
{
    public List<Blade> mEnemyBlades = new List<Blade>();


    private void Awake()
    {
        // Position in the list is the arena number; since MainMenu clamps the arena to 0-7, only
        // the first eight entries (up to Drake V2) can be picked there, so arena 3 gives Bull V1.
        mEnemyBlades.Add(CompleteBladeValues("Viper V1", 0, 0, 0));

        mEnemyBlades.Add(CompleteBladeValues("Thorn V1", 0, 1, 1));

        mEnemyBlades.Add(CompleteBladeValues("Cat V2", 2, 1, 0));

        mEnemyBlades.Add(CompleteBladeValues("Bull V1", 3, 2, 3));

        mEnemyBlades.Add(CompleteBladeValues("Drake V1", 4, 3, 2));

        mEnemyBlades.Add(CompleteBladeValues("Thorn V2", 3, 4, 3));

        mEnemyBlades.Add(CompleteBladeValues("Cat V3", 3, 5, 4));

        mEnemyBlades.Add(CompleteBladeValues("Drake V2", 5, 5, 4));

        mEnemyBlades.Add(CompleteBladeValues("Cat V1", 1, 0, 0));

        mEnemyBlades.Add(CompleteBladeValues("Spark V1", 0, 3, 1));

        mEnemyBlades.Add(CompleteBladeValues("Demon V2", 5, 5, 5));

        mEnemyBlades.Add(CompleteBladeValues("Demon V1", 3, 4, 4));

        mEnemyBlades.Add(CompleteBladeValues("Drake V3", 5, 5, 3));

        mEnemyBlades.Add(CompleteBladeValues("Bull V2", 4, 4, 4));

        mEnemyBlades.Add(CompleteBladeValues("Storm V1", 3, 3, 4));

        mEnemyBlades.Add(CompleteBladeValues("Storm V2", 5, 2, 4));

        mEnemyBlades.Add(CompleteBladeValues("Tiger V1", 3, 5, 3));

        mEnemyBlades.Add(CompleteBladeValues("Tiger V2", 4, 5, 4));

        mEnemyBlades.Add(CompleteBladeValues("Heron V1", 3, 1, 0));

        mEnemyBlades.Add(CompleteBladeValues("Heron V2", 3, 4, 1));

        mEnemyBlades.Add(CompleteBladeValues("Wyrm V1", 3, 3, 5));

        mEnemyBlades.Add(CompleteBladeValues("Wyrm V2", 3, 5, 5));

        mEnemyBlades.Add(CompleteBladeValues("Spark V2", 2, 2, 5));

        mEnemyBlades.Add(CompleteBladeValues("Puma V2", 4, 1, 4));
        mEnemyBlades.Add(CompleteBladeValues("Puma V1", 4, 0, 4));

        mEnemyBlades.Add(CompleteBladeValues("Shark V1", 0, 3, 1));

        mEnemyBlades.Add(CompleteBladeValues("Shark V2", 0, 5, 0));

        mEnemyBlades.Add(CompleteBladeValues("Sword V1", 4, 4, 0));

    }

    /// <summary>
    /// Copies the arguments into a new Blade through an object initializer; each collider value
    /// must be a valid index into MainMenu's spiritListB, which it is used to index.
    /// </summary>
    private Blade CompleteBladeValues(string name, int collider, int spinner, int body)
    {
        Blade b = new Blade
        {
            name = name,
            collider = collider,
            spinner = spinner,
            body = body
        };
        return b;
    }

}
