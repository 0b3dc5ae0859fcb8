/*
 * Builds the example's scenes and prefabs in code. Register maps each scene name and build index
 * to a builder, and on its first call it also makes the part and blade prefabs, which stay in
 * static fields. Menu makes the GameManager, the showcase and the canvas panels, and links
 * MainMenu, BladeWorkshop, BladeConfig and MapController through field assignments and button
 * listeners. Game and Online build arenas and the fight canvas with the shared helpers Floor and
 * FightUi. The objects are made by Go, so names, parents, tags and starting active state come from
 * its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds each scene the scripts load (shared/SCENES.md) and the prefabs,
/// with the objects, components and field values a scene would hold. Art is left out.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One name for each of the six workshop blades built in Menu, taken by index.
    /// </summary>
    static readonly string[] TopNames = { "Viper", "Thorn", "Cat", "Bull", "Drake", "Demon" };
    /// <summary>
    /// Half the floor's side: the floor spans -20 to 20 on x and z, and the edge frames start at
    /// that border.
    /// </summary>
    const float Half = 20;
    const float Drag = 40;
    static GameObject bladePrefab;
    /// <summary>
    /// Six prefabs each, index 0 to 5, made once by Prefabs; every Menu load gives GameManager new
    /// lists that hold the same objects.
    /// </summary>
    static List<GameObject> bodies, spinners, colliders, elements;

    public static void Register()
    {
        EngineHost.AddScene("Menu", 0, Menu);
        EngineHost.AddScene("Game", 1, Game);
        EngineHost.AddScene("Loading", 2, Loading);
        EngineHost.AddScene("game1on1", 3, Online);
        // The prefabs are static, so later Register calls reuse the ones made the first time.
        if (bladePrefab == null) Prefabs();
    }

    /// <summary>
    /// The parent is set without keeping world position, so a new child starts at its parent's
    /// origin.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, bool active = true, string tag = "Untagged")
    {
        GameObject g = new GameObject(name) { tag = tag };
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static Text Label(string name, Transform parent)
    {
        return Go(name, parent).AddComponent<Text>();
    }

    /// <summary>
    /// Listeners run in the order given, so Arena calls mm.SetArena before the arcade panel is
    /// shown and the menu hidden.
    /// </summary>
    static Button Press(string name, Transform parent, params Action[] calls)
    {
        Button b = Go(name, parent).AddComponent<Button>();
        foreach (Action a in calls) b.onClick.AddListener(a);
        return b;
    }

    static Transform Bars(string name, Transform parent, int count)
    {
        Transform t = Go(name, parent).transform;
        for (int i = 0; i < count; i++) Go("Bar" + i, t).AddComponent<Image>();
        return t;
    }

    /// <summary>A body (kind 0), spinner (1) or collider part (2) with its slot; stats differ by part.</summary>
    static GameObject Part(int kind, int i, bool ring)
    {
        // The name is the kind's word plus the index, e.g. Part(1, 2, false) is "Spinner2"; an
        // element (kind 3) gets only its Slot child and no stats.
        GameObject g = Go(new[] { "Body", "Spinner", "Collider", "Element" }[kind] + i);
        Go("Slot", g.transform);
        if (kind == 3) return g;
        PartStats p = g.AddComponent<PartStats>();
        // Stats cycle by index and kind: Attack, Stamina and Weight fall in 0 to 3, Defense in 0
        // to 2, Burst is 1 or 2; for spinner 2 they come to 3, 1, 1, 3 and 2.
        p.Attack = (i + kind) % 4;
        p.Stamina = (2 * i + kind) % 4;
        p.Defense = (i + 2 * kind) % 3;
        p.Weight = (i * kind + 1) % 4;
        p.Burst = 1 + (i + kind) % 2;
        // Only the collider prefabs pass ring true and so get the "blade" tag and a flat box
        // collider; the workshop's parts built in Menu pass false.
        if (ring)
        {
            g.tag = "blade";
            g.AddComponent<BoxCollider>().size = new Vector3(3, 0.4f, 3);
        }
        return g;
    }

    /// <summary>
    /// Shared by both blade prefabs: a kinematic body of mass 10 with a sphere collider raised half
    /// a unit.
    /// </summary>
    static Rigidbody Body(GameObject g)
    {
        Rigidbody r = g.AddComponent<Rigidbody>();
        r.mass = 10;
        r.drag = Drag;
        r.angularDrag = 5;
        r.isKinematic = true;
        SphereCollider low = g.AddComponent<SphereCollider>();
        low.center = new Vector3(0, 0.5f, 0);
        return r;
    }

    static void Prefabs()
    {
        bodies = Enumerable.Range(0, 6).Select(i => EngineHost.Prefab(Part(0, i, false))).ToList();
        spinners = Enumerable.Range(0, 6).Select(i => EngineHost.Prefab(Part(1, i, false))).ToList();
        colliders = Enumerable.Range(0, 6).Select(i => EngineHost.Prefab(Part(2, i, true))).ToList();
        elements = Enumerable.Range(0, 6).Select(i => EngineHost.Prefab(Part(3, i, false))).ToList();

        // The offline blade, tagged "Player", is placed in GameManager.BladePrefabs[6] by Menu.
        bladePrefab = Go("Blade", null, true, "Player");
        Body(bladePrefab);
        bladePrefab.AddComponent<BladeController>();
        bladePrefab.AddComponent<MovementScript>();
        Go("Model", bladePrefab.transform);
        Go("Parts", bladePrefab.transform);
        EngineHost.Prefab(bladePrefab);

        // The online blade is tagged "enemy", carries NetworkCar and a PhotonView, and is
        // registered under the name "Blade_Online".
        GameObject online = Go("Blade_Online", null, true, "enemy");
        Body(online);
        online.AddComponent<BladeController>();
        online.AddComponent<MovementScript>();
        online.AddComponent<NetworkCar>();
        online.AddComponent<PhotonView>();
        Go("Ring", online.transform, true, "blade").AddComponent<BoxCollider>().size = new Vector3(3, 0.4f, 3);
        // Ring is its only child, so GetChild(0) lifts the ring to 0.72 above the body.
        online.transform.GetChild(0).localPosition = new Vector3(0, 0.72f, 0);
        EngineHost.Prefab(online, "Blade_Online");
    }

    static void Menu()
    {
        GameManager gm = Go("GameManager").AddComponent<GameManager>();
        gm.Enemys = 1;
        // Seven slots with only the last filled; indices 0 to 5 stay null.
        gm.BladePrefabs = new Transform[7];
        gm.BladePrefabs[6] = bladePrefab.transform;
        gm.mBodys = bodies.ToList();
        gm.mSpinners = spinners.ToList();
        gm.mColliders = colliders.ToList();
        gm.mElements = elements.ToList();

        GameObject cam = Go("Main Camera", null, true, "MainCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<EnemyList>();

        // World objects: the workshop's showcase, the customising selectors and the spirits.
        Transform showcase = Go("Showcase").transform;
        Transform selected = Go("SelectedBlade", Go("Stand", showcase).transform).transform;
        // 90 degrees a second about y, one turn every 4 seconds.
        Go("Model", selected).AddComponent<SpinAnimation>().rotationSpeed = new Vector3(0, 90, 0);
        foreach (string n in new[] { "Light", "Floor", "Backdrop", "SpiritPlace" }) Go(n, showcase);
        // Called twice below; each call gives six inactive spirits, Spirit0 to Spirit5, under its
        // own root.
        Transform[] Spirits(string n)
        {
            Transform root = Go(n).transform;
            return Enumerable.Range(0, 6).Select(i => Go("Spirit" + i, root, false).transform).ToArray();
        }
        Transform[] spiritList = Spirits("Spirits"), spiritListB = Spirits("SpiritsB");
        Transform parts = Go("WorkshopParts").transform;
        Transform[] Parts(int kind)
        {
            // Each part is built again rather than copied from a prefab, moved under WorkshopParts
            // and deactivated, and has no ring collider.
            return Enumerable.Range(0, 6).Select(i => { Transform t = Part(kind, i, false).transform; t.SetParent(parts, false); t.gameObject.SetActive(false); return t; }).ToArray();
        }

        GameObject canvas = Go("Canvas");
        Transform c = canvas.transform;
        MainMenu mm = canvas.AddComponent<MainMenu>();
        Transform menu = Go("Menu", c).transform;
        Go("Image", c);
        // These panels start inactive and are switched on by the button listeners below; Menu and
        // TouchScreen start active.
        Transform vs = Go("VS", c, false).transform;
        GameObject arcade = Go("Arcade", c, false);
        GameObject config = Go("Config", c, false);
        GameObject map = Go("Map", c, false);
        Transform tournament = Go("Tournament", c, false).transform;
        GameObject touch = Go("TouchScreen", c);
        Go("Black", c);

        BladeWorkshop bw = arcade.AddComponent<BladeWorkshop>();
        BladeConfig bc = config.AddComponent<BladeConfig>();

        Press("Arena", menu, mm.SetArena, () => arcade.SetActive(true), () => menu.gameObject.SetActive(false));
        Press("Tournament", menu, mm.SetTournament, () => arcade.SetActive(true), () => menu.gameObject.SetActive(false));
        Press("Multiplayer", menu, mm.OnClickMultiplayer);
        Press("Maps", menu, () => map.SetActive(true), () => menu.gameObject.SetActive(false));
        // Both start not interactable, so the press command reports them and runs no listener.
        Press("Leaderboard", menu, mm.OpenLeaderBoard).interactable = false;
        Press("Achievements", menu, mm.OpenAchievement).interactable = false;
        // mm.Fulfill is wired to the completion of a purchase, not to a click.
        IAPButton noAds = Press("NoAds", menu).gameObject.AddComponent<IAPButton>();
        noAds.productId = "noAdsPurchase";
        noAds.onPurchaseComplete.AddListener(mm.Fulfill);

        mm.bladePos = Go("BladePos", vs).transform;
        mm.blade2Pos = Go("Blade2Pos", vs).transform;
        Transform pins = Go("Pins", vs).transform;
        mm.pin = Go("Pin", pins).transform;
        mm.pinb = Go("PinB", pins).transform;
        Label("PlayerName", vs);
        Label("EnemyName", vs);

        Transform a = arcade.transform;
        bw.statList = Bars("Stats", a, 5);
        bw.InfoBar = Go("Info", a).transform;
        Label("TourWins", bw.InfoBar);
        Label("ArenaWins", bw.InfoBar);
        bw.mTitle = Label("Title", a);
        bw.mMoney = Label("Money", a);
        Press("Prev", a, () => bw.SwitchBlade(-1));
        Press("Next", a, () => bw.SwitchBlade(1));
        bw.StartFight = Press("Fight", a, mm.ArcadeMode);
        Press("Customize", a, () => bc.Setup(arcade), () => mm.SetBackButton(2));
        Press("Back", a, mm.BackButton);
        GameObject buy = Go("Buy", a, false);
        Press("Yes", buy.transform, () => bw.Buy(buy));
        Label("Question", buy.transform);
        Go("NoMoney", buy.transform, false);
        Press("No", buy.transform, () => buy.SetActive(false));
        // Six Blade objects, one per name, with collider index i and every other part index, type
        // and purchased flag left at 0.
        bw.mBlades = Enumerable.Range(0, 6).Select(i => new Blade { name = TopNames[i], player = true, collider = i }).ToArray();
        bw.mBody = Parts(0);
        bw.mSpinner = Parts(1);
        bw.mCollider = Parts(2);
        bw.Element = Parts(3);
        bw.SelectedBlade = selected;

        Transform f = config.transform;
        bc.mWorkshop = bw;
        bc.originalPart = config.AddComponent<PartStats>();
        // bc.statList is the parent of three five-bar groups, Gain, Loss and Main, not a bar list
        // itself.
        bc.statList = Go("Stats", f).transform;
        Bars("Gain", bc.statList, 5);
        Bars("Loss", bc.statList, 5);
        Bars("Main", bc.statList, 5);
        bc.mTitle = Label("Title", f);
        Press("SpinnerLeft", f, () => bc.ChangeSpinner(-1));
        Press("SpinnerRight", f, () => bc.ChangeSpinner(1));
        Press("BodyLeft", f, () => bc.ChangeBody(-1));
        Press("BodyRight", f, () => bc.ChangeBody(1));
        bc.SaveButton = Press("Save", f, bc.Save);
        Press("Back", f, mm.BackButton);
        // The selectors and the configured blade sit at the scene root, outside the canvas.
        bc.mBodySelector = Go("BodySelector").transform;
        bc.mSpinnerSelector = Go("SpinnerSelector").transform;
        bc.mSelectedBlade = Go("ConfigBlade").transform;

        MapController mc = map.AddComponent<MapController>();
        mc.mMoney = Label("Money", map.transform);
        Press("Back", map.transform, () => menu.gameObject.SetActive(true), () => map.SetActive(false));

        for (int i = 0; i < 8; i++) Label("Slot" + i, tournament);
        Press("Fight", tournament, mm.TournamentFight);
        Press("Back", tournament, mm.BackButton);
        touch.AddComponent<Button>().onClick.AddListener(() => touch.SetActive(false));

        mm.mWork = bw;
        mm.Canvas = c;
        mm.spiritList = spiritList;
        mm.spiritListB = spiritListB;
    }

    /// <summary>The fight's canvas and camera, shared by the offline and the online fight.</summary>
    static Transform FightUi(Action toMenu, bool withCameraController)
    {
        Transform c = Go("Canvas").transform;
        // The index order, 0 fireball, 1 stun and 2 shield, matches the fields and listeners set
        // below.
        Button[] skills = { Go("Fireball", c).AddComponent<Button>(), Go("Stun", c).AddComponent<Button>(), Go("Shield", c).AddComponent<Button>() };
        Go("Hud", c);
        Transform result = Go("Result", c, false).transform;
        Go("Background", result);
        Label("Message", result);
        Press("Menu", result, toMenu);
        // Next leads back to the menu as well, through the same toMenu action.
        Press("Next", result, toMenu);
        Bars("PlayerBars", c, 2);
        Bars("EnemyBars", c, 2);

        GameObject cam = Go("Main Camera", null, true, "MainCamera");
        cam.transform.position = new Vector3(0, 20, -20);
        cam.AddComponent<Camera>();
        if (withCameraController) cam.AddComponent<CameraController>();
        SkillController sc = cam.AddComponent<SkillController>();
        Transform effects = Go("Effects").transform;
        // Effect pools, all inactive under Effects: four hits, three fireballs with a kinematic
        // body without gravity, two shields and two stuns.
        sc.mHits = Enumerable.Range(0, 4).Select(i => Go("Hit" + i, effects, false).AddComponent<ParticleSystem>()).ToArray();
        sc.mFireball = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject g = Go("Fireball" + i, effects, false);
            g.AddComponent<Fireball>();
            Rigidbody r = g.AddComponent<Rigidbody>();
            r.isKinematic = true;
            r.useGravity = false;
            g.AddComponent<SphereCollider>();
            Go("Flame", g.transform).AddComponent<ParticleSystem>();
            return g.transform;
        }).ToArray();
        sc.mShield = Enumerable.Range(0, 2).Select(i => { GameObject g = Go("Shield" + i, effects, false); g.AddComponent<ParticleSystem>(); return g.transform; }).ToArray();
        sc.mStun = Enumerable.Range(0, 2).Select(i => { GameObject g = Go("Stun" + i, effects, false); Go("Stars", g.transform).AddComponent<ParticleSystem>(); return g.transform; }).ToArray();
        sc.fireballButton = skills[0];
        sc.stunButton = skills[1];
        sc.shieldButton = skills[2];
        foreach (Button b in skills) b.interactable = false;
        skills[0].onClick.AddListener(sc.SwitchFireUsage);
        skills[1].onClick.AddListener(sc.SwitchStunUsage);
        skills[2].onClick.AddListener(sc.SwitchShieldUsage);
        return result;
    }

    /// <summary>A floor 40 wide whose top is at y 1, a "Finish" frame just below its edge, and a flip trigger.</summary>
    static void Floor(Transform parent)
    {
        // Centre y 0.5 and height 1 put the floor between y 0 and 1, 40 by 40 around the origin.
        BoxCollider floor = Go("Floor", parent, true, "Respawn").AddComponent<BoxCollider>();
        floor.center = new Vector3(0, 0.5f, 0);
        floor.size = new Vector3(2 * Half, 1, 2 * Half);
        for (int i = 0; i < 4; i++)
        {
            BoxCollider edge = Go("Edge" + i, parent, true, "Finish").AddComponent<BoxCollider>();
            bool alongX = i < 2;
            float side = i % 2 == 0 ? 1 : -1;
            // Each frame is 20 wide, just past the border: edge 0 has centre x 30, so it spans x
            // 20 to 40, and is 80 long, z -40 to 40, so the frames overlap at the corners; y -0.2
            // to 0.8 keeps its top below the floor's.
            edge.center = alongX ? new Vector3(side * (Half + 10), 0.3f, 0) : new Vector3(0, 0.3f, side * (Half + 10));
            edge.size = alongX ? new Vector3(20, 1, 2 * Half + 40) : new Vector3(2 * Half + 40, 1, 20);
        }
        BoxCollider flip = Go("FlipZone", parent, true, "Respawn").AddComponent<BoxCollider>();
        flip.isTrigger = true;
        // A 2 by 2 trigger at x 12, z 12 over the floor, from y 1 to 2, just above its top.
        flip.center = new Vector3(12, 1.5f, 12);
        flip.size = new Vector3(2, 1, 2);
    }

    static void Game()
    {
        // FightStart calls GameManager.instance.StartGame, and this scene makes no GameManager, so
        // one has to exist from an earlier scene.
        Go("Fight").AddComponent<FightStart>();
        Transform arenas = Go("Arenas").transform;
        for (int n = 0; n < 5; n++)
        {
            Transform arena = Go("Arena" + n, arenas, false).transform;
            Transform spawns = Go("Spawns", arena).transform;
            // Spawns at the four corners ±6: 0 (-6, 1, -6), 1 (6, 1, -6), 2 (-6, 1, 6), 3 (6, 1,
            // 6).
            for (int i = 0; i < 4; i++) Go("Spawn" + i, spawns).transform.localPosition = new Vector3(i % 2 == 0 ? -6 : 6, 1, i < 2 ? -6 : 6);
            Floor(arena);
        }
        Go("Blades");
        MainMenu link = null;
        // The lambda reads link at click time, after it has been assigned; this MainMenu sits on
        // the Result object and is disabled.
        link = FightUi(() => link.MenuMode(), true).gameObject.AddComponent<MainMenu>();
        link.enabled = false;
    }

    static void Loading()
    {
        GameObject g = Go("PUNMenu");
        PUNMenu menu = g.AddComponent<PUNMenu>();
        // Fixed view IDs: 1 here and 2 in the online scene, below the 1001 and up that
        // PhotonNetwork.Spawn hands out.
        g.AddComponent<PhotonView>().viewID = 1;
        Press("Back", Go("LoadingCanvas").transform, menu.ResetToMenu);
    }

    static void Online()
    {
        GameObject g = Go("PUNRaceManager");
        PUNRaceManager rm = g.AddComponent<PUNRaceManager>();
        g.AddComponent<PhotonView>().viewID = 2;
        // Two spawn points, at x -5 and 5 and height 1.
        rm.spawnpos = new[] { Go("Spawn0", g.transform).transform, Go("Spawn1", g.transform).transform };
        rm.spawnpos[0].position = new Vector3(-5, 1, 0);
        rm.spawnpos[1].position = new Vector3(5, 1, 0);
        Go("Blades");
        Floor(Go("Arena").transform);
        // Unlike Game, there is no CameraController, and Menu and Next call rm.ResetToMenu.
        FightUi(() => rm.ResetToMenu(), false);
    }
}
