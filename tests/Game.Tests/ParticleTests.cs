/*
 * Checks ParticleManagerScript's effect pools: each test builds a scene with the manager, one
 * prefab and one folder per pool, a gameplay manager with the ships of the chosen type and, when
 * asked, colour parameters. The manager is wired by reflection, with field names made from the
 * Pools prefixes, and the tests then launch effects and inspect the entries in the folders. Active
 * asserts that exactly one entry of a pool is on and returns it. Prefabs live 0.5 s, so waits of
 * 0.55 s see entries switched back off; dash streaks last about a second, hence the 1.05 s waits.
 */
using System.Collections.Generic;
using ParticlePlayground;
using UnityEngine;
using Xunit;

// The particle pools and their launchers.
public class ParticleTests : GameTest
{
    /// <summary>
    /// Each prefix names two private fields of the manager, e.g. "_dash" gives
    /// "_dashParticlePrefab" and "_dashParticleFolder"; the order also matches the size arrays of
    /// the Awake test.
    /// </summary>
    private static readonly string[] Pools = { "_dash", "_fusionCall", "_shipDestruction", "_breakFusion", "_colourChange", "_respawn", "_fusion", "_octahedronTaken", "_dashStreak" };

    private ParticleManagerScript _particles;
    private GameplayManagerScript _run;
    private ParametersManagerScript _parameters;
    private PlayerShipControlScript _solo, _one, _two, _fusion;
    /// <summary>
    /// Two distinct materials let Assert.Same tell which player's material a streak took.
    /// </summary>
    private Material _propellerOne = new Material(), _propellerTwo = new Material();
    /// <summary>
    /// Maps each pool prefix to its folder, where the pooled entries are looked for.
    /// </summary>
    private Dictionary<string, Transform> _folders = new Dictionary<string, Transform>();

    // An effect prefab: a Playground emitter of the given lifetime with one manipulator, a light,
    // and a particle system with its renderer.
    private static GameObject Prefab(string name, float lifetime)
    {
        GameObject go = new GameObject(name);
        PlaygroundParticlesC pp = go.AddComponent<PlaygroundParticlesC>();
        pp.lifetime = lifetime;
        // One manipulator because the fusion call and colour change checks read manipulators[0].
        pp.manipulators.Add(new ManipulatorObjectC());
        go.AddComponent<Light>();
        go.AddComponent<MeshRenderer>();
        Add<ParticleScript>(go, "_PPScript", pp, "_linkedParticleSystem", go.AddComponent<ParticleSystem>());
        return go;
    }

    // The dash streak prefab: four particle systems, each on its own child with its renderer.
    private static GameObject StreakPrefab()
    {
        GameObject go = new GameObject("_dashStreak");
        List<ParticleSystem> systems = new List<ParticleSystem>();
        for (int i = 0; i < 4; i++)
        {
            GameObject child = new GameObject("Streak" + i);
            child.transform.SetParent(go.transform);
            child.AddComponent<MeshRenderer>();
            systems.Add(child.AddComponent<ParticleSystem>());
        }
        // Four systems, matching the four-entry alternation checked for the fused ship.
        Add<ParticleDashStreakScript>(go, "_particleSystemList", systems);
        return go;
    }

    // A scene with the particle manager, its prefabs and folders, the run and its ships, and the
    // colour parameters (seven colours and gradients, 21 fusion gradients).
    private void Build(GameplayManagerScript.Current_Game_Type type, GameplayManagerScript.Current_Game_Mode mode, bool withParameters)
    {
        foreach (string key in new string[] { "VideoSetting-AA", "VideoSetting-SSAO", "VideoSetting-MotionBlur" }) PlayerPrefs.SetInt(key, 1);
        // Cleared because Build can run more than once in a test, as in the Awake test's loop.
        _folders.Clear();
        Host.Build(() =>
        {
            Transform up = new GameObject("LimitUp").transform;
            up.position = new Vector3(0, 5, 0);
            Transform down = new GameObject("LimitDown").transform;
            down.position = new Vector3(0, -5, 0);
            SoundManagerScript sound = Make<SoundManagerScript>("Sound");
            if (type == GameplayManagerScript.Current_Game_Type.SOLO)
                _solo = Make<PlayerShipControlScript>("Solo", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_SOLO);
            if (type == GameplayManagerScript.Current_Game_Type.COOP)
            {
                _one = Make<PlayerShipControlScript>("One", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE);
                _two = Make<PlayerShipControlScript>("Two", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO,
                    "_currentPlayerColor", PlayerShipControlScript.Player_Color.COLOUR2);
                _fusion = Make<PlayerShipControlScript>("Fusion", "_playerID", PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION,
                    "_currentPlayerColor", PlayerShipControlScript.Player_Color.COLOUR_FUSION);
            }
            _run = Make<GameplayManagerScript>("Gameplay", "_currentGameType", type, "_currentGameMode", mode, "_limitUp", up, "_limitDown", down,
                "_playerSolo", _solo, "_playerCoopOne", _one, "_playerCoopTwo", _two, "_playerCoopFusion", _fusion,
                "_propellerPlayerOneMaterial", _propellerOne, "_propellerPlayerTwoMaterial", _propellerTwo);
            List<object> fields = new List<object>();
            foreach (string pool in Pools)
            {
                _folders[pool] = new GameObject(pool + "Folder").transform;
                // Adds the prefab and folder pairs, e.g. "_dashParticlePrefab", prefab,
                // "_dashParticleFolder", folder; the streak pool gets its own prefab.
                fields.AddRange(new object[] { pool + "ParticlePrefab", pool == "_dashStreak" ? StreakPrefab() : Prefab(pool, 0.5f), pool + "ParticleFolder", _folders[pool] });
            }
            _particles = Make<ParticleManagerScript>("Particles", fields.ToArray());
            // Reset so that a build without parameters hands null to the game manager.
            _parameters = null;
            if (withParameters)
            {
                List<Color> colours = new List<Color>();
                List<Gradient> gradients = new List<Gradient>(), fusionGradients = new List<Gradient>();
                for (int i = 0; i < 21; i++)
                {
                    // Red rises with the index, i / 21, so each colour is distinct and equality
                    // checks cannot match the wrong entry.
                    colours.Add(new Color(i / 21f, 0.5f, 0.5f));
                    gradients.Add(new Gradient());
                    fusionGradients.Add(new Gradient());
                }
                _parameters = Make<ParametersManagerScript>("Parameters", "_colourList", colours, "_baseGradientList", gradients, "_FusionGradientList", fusionGradients);
            }
            // Built last, as it takes references to every manager created above.
            Make<GameManagerScript>("GameManager", "_soundManager", sound, "_gameplayManager", _run, "_particleManager", _particles, "_parametersManager", _parameters);
        });
    }

    private ParticleScript Active(string pool)
    {
        List<ParticleScript> found = new List<ParticleScript>();
        foreach (Transform child in _folders[pool])
            if (child.gameObject.activeSelf) found.Add(child.GetComponent<ParticleScript>());
        // Fails when none or more than one entry is on, so a test sees exactly the entry its
        // launch used.
        Assert.Single(found);
        return found[0];
    }

    [Fact]
    public void AwakeBuildsThePoolsTheGameTypeNeeds()
    {
        // Pool sizes in the order of Pools, for solo collect, coop survival and the menu.
        object[][] cases = new object[][]
        {
            new object[] { GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.COLLECT, new int[] { 8, 0, 2, 0, 6, 0, 0, 6, 8 } },
            new object[] { GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, new int[] { 11, 5, 4, 5, 4, 0, 4, 0, 11 } },
            new object[] { GameplayManagerScript.Current_Game_Type.MENU, GameplayManagerScript.Current_Game_Mode.SURVIVAL, new int[] { 0, 0, 0, 0, 2, 0, 0, 0, 0 } },
        };
        foreach (object[] c in cases)
        {
            // Restart empties the scene so each case counts only its own folders.
            Restart();
            Build((GameplayManagerScript.Current_Game_Type)c[0], (GameplayManagerScript.Current_Game_Mode)c[1], false);
            int[] sizes = (int[])c[2];
            for (int p = 0; p < Pools.Length; p++)
            {
                Transform folder = _folders[Pools[p]];
                Assert.Equal(sizes[p], folder.childCount);
                int i = 0;
                foreach (Transform child in folder)
                {
                    Assert.False(child.gameObject.activeSelf);
                    // Entries are named with a " Particle " suffix and their index from 0, in
                    // folder order.
                    Assert.EndsWith(" Particle " + i++, child.name);
                }
            }
        }
        // The last case built is the menu, which makes no dash entries, and its dash pool property
        // is null.
        Assert.Null(_particles.DashParticlePool);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheDashTrailEmitsAboveTheShipAndGoesBackToThePool()
    {
        Build(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, true);
        Host.Frame();
        // With the ship at (2, 1, 0) the trail is expected 1 unit above it, at (2, 2, 0), turned
        // 90 degrees for a left dash.
        _solo.ShipTransform.position = new Vector3(2, 1, 0);
        _particles.LaunchDashParticle(PlayerShipControlScript.Player_ID.PLAYER_SOLO, PlayerShipControlScript.Dash_Direction.LEFT);
        Host.Frame();
        ParticleScript dash = Active("_dash");
        Assert.Equal(new Vector3(2, 2, 0), dash.ParticleTransform.position);
        Assert.Equal(90f, dash.ParticleTransform.eulerAngles.z, 3);
        Assert.Same(_solo.GetGradient(), dash.PPScript.lifetimeColor);
        Assert.True(dash.PPScript.emit);
        // 0.55 s outlasts the prefab's 0.5 s lifetime.
        Host.Seconds(0.55f);
        Assert.False(dash.gameObject.activeSelf);

        // With every entry busy, a temporary copy plays and is destroyed after its lifetime.
        for (int i = 0; i < 9; i++)
            _particles.LaunchDashParticle(PlayerShipControlScript.Player_ID.PLAYER_SOLO, PlayerShipControlScript.Dash_Direction.UP);
        Host.Frame();
        GameObject copy = GameObject.Find("_dash(Clone)");
        Assert.NotNull(copy);
        Assert.Equal(new Vector3(2, 2, 0), copy.transform.position);
        Host.Seconds(0.55f);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see.
        Assert.True(copy == null);
        foreach (Transform child in _folders["_dash"]) Assert.False(child.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheDashStreakUsesEachPlayersPropellerMaterials()
    {
        Build(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, true);
        Host.Frame();
        _two.ShipTransform.position = new Vector3(3, -1, 0);
        // The fused ship is switched on so its streak can be launched alongside ship two's.
        _fusion.gameObject.SetActive(true);
        _particles.LaunchDashStreakParticle(PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO, PlayerShipControlScript.Dash_Direction.UP);
        _particles.LaunchDashStreakParticle(PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION, PlayerShipControlScript.Dash_Direction.UP);
        Host.Frame();
        // Entry 0 went to ship two's launch and entry 1 to the fused ship's.
        ParticleDashStreakScript streak = _particles.DashStreakParticlePool[0];
        Assert.Same(_two.ShipTransform, streak.ParticleTransform.parent);
        Assert.Equal(new Vector3(3, -1, 0), streak.ParticleTransform.position);
        foreach (ParticleSystem system in streak.ParticleSystemList) Assert.Same(_propellerTwo, system.renderer.sharedMaterial);
        // The fused ship (in play once the ships fuse) alternates the two players' materials.
        List<ParticleSystem> fusion = _particles.DashStreakParticlePool[1].ParticleSystemList;
        // The fused ship's four systems alternate one, two, two, one.
        Material[] expected = new Material[] { _propellerOne, _propellerTwo, _propellerTwo, _propellerOne };
        for (int i = 0; i < 4; i++) Assert.Same(expected[i], fusion[i].renderer.sharedMaterial);

        // With every entry busy, a temporary copy plays on the ship with its materials.
        for (int i = 0; i < 10; i++)
            _particles.LaunchDashStreakParticle(PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE, PlayerShipControlScript.Dash_Direction.DOWN);
        Host.Frame();
        ParticleDashStreakScript copy = _one.ShipTransform.Find("_dashStreak(Clone)").GetComponent<ParticleDashStreakScript>();
        foreach (ParticleSystem system in copy.ParticleSystemList) Assert.Same(_propellerOne, system.renderer.sharedMaterial);

        // After a second the streaks are back in their folder, off, and the copy is gone.
        Host.Seconds(1.05f);
        Assert.Same(_folders["_dashStreak"], streak.ParticleTransform.parent);
        Assert.False(streak.gameObject.activeSelf);
        Assert.True(copy == null);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ShipEffectsPlayOnTheirShipWithItsColours()
    {
        Build(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, true);
        Host.Frame();
        _one.ShipTransform.position = new Vector3(-3, 0, 0);
        _two.ShipTransform.position = new Vector3(3, 0, 0);

        // The fusion call goes from the caller toward its partner, in the caller's colour, and follows it.
        _run.CallFusion(PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE);
        Host.Frame();
        ParticleScript call = Active("_fusionCall");
        // The call's manipulator follows ship two, the partner of the caller.
        Assert.Same(_two.ShipTransform, call.PPScript.manipulators[0].transform.transform);
        Assert.Equal(_parameters.CurrentColour1, call.LinkedParticleSystem.renderer.material.GetColor("_TintColor"));
        Assert.Same(_one.GetGradient(), call.PPScript.lifetimeColor);
        // Moving the caller shows the call effect follows its ship each frame.
        _one.ShipTransform.position = new Vector3(-2, 1, 0);
        Host.Frame();
        Assert.Equal(new Vector3(-2, 1, 0), call.ParticleTransform.position);

        // The fusion shines white with the fusion gradient; the break fusion emits from its spot.
        _particles.LaunchFusionParticle(_two.ShipTransform);
        _particles.LaunchBreakFusionParticle(_one.ShipTransform);
        // A colour change follows its ship; an orb taken plays where the orb was.
        _two.ApplyNewColour(PlayerShipControlScript.Player_Color.COLOUR1);
        Transform orb = new GameObject("Orb").transform;
        orb.position = new Vector3(0, 4, 0);
        _particles.LaunchOctahedronTakenParticle(orb, PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO);
        // A destroyed ship bursts where it was, lit in its colour.
        _two.KillPlayer();
        // One frame lets every launch above take its pool entry before the checks.
        Host.Frame();

        ParticleScript fusion = Active("_fusion");
        Assert.Equal(Color.white, fusion.GetComponent<Light>().color);
        Assert.Same(_parameters.CurrentGradientFusion, fusion.PPScript.lifetimeColor);
        Assert.Same(_one.ShipTransform, Active("_breakFusion").PPScript.sourceTransform);
        ParticleScript change = Active("_colourChange");
        Assert.Same(_two.gameObject, change.PPScript.worldObject.gameObject);
        Assert.Same(_two.ShipTransform, change.PPScript.manipulators[0].transform.transform);
        Assert.Same(_parameters.CurrentGradient1, change.PPScript.lifetimeColor);
        ParticleScript taken = Active("_octahedronTaken");
        Assert.Equal(new Vector3(0, 4, 0), taken.ParticleTransform.position);
        ParticleScript burst = Active("_shipDestruction");
        Assert.Equal(new Vector3(3, 0, 0), burst.ParticleTransform.position);
        Assert.Same(_parameters.CurrentGradient1, burst.PPScript.lifetimeColor);

        // After the 0.5 s lifetime every entry of these pools must be off again.
        Host.Seconds(0.55f);
        foreach (string pool in new string[] { "_fusionCall", "_fusion", "_breakFusion", "_colourChange", "_octahedronTaken", "_shipDestruction" })
            foreach (Transform child in _folders[pool]) Assert.False(child.gameObject.activeSelf, pool);
        Assert.Empty(Host.Exceptions);

        // An effect given its own lifetime, with no Playground, follows its ship for that long.
        ParticleScript own = Make<ParticleScript>("Own");
        // No Playground component here; the effect follows ship one for the 2 s given, so it still
        // follows at 1.5 s and is off by 2.1 s.
        own.StartCoroutine(own.EmitParticle(_one.ShipTransform, Vector3.zero, _one.GetGradient(), 2f, true));
        Host.Seconds(1.5f);
        _one.ShipTransform.position = new Vector3(-1, 2, 0);
        Host.Frame();
        Assert.Equal(new Vector3(-1, 2, 0), own.ParticleTransform.position);
        Host.Seconds(0.6f);
        Assert.False(own.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void APooledDashStreakEmitsEachTimeItIsTaken()
    {
        Build(GameplayManagerScript.Current_Game_Type.SOLO, GameplayManagerScript.Current_Game_Mode.SURVIVAL, true);
        Host.Frame();
        ParticleDashStreakScript streak = _particles.DashStreakParticlePool[0];
        // Two uses check that emission is switched on again when the same entry is reused.
        for (int use = 0; use < 2; use++)
        {
            _particles.LaunchDashStreakParticle(PlayerShipControlScript.Player_ID.PLAYER_SOLO, PlayerShipControlScript.Dash_Direction.UP);
            Host.Frame();
            Assert.True(streak.gameObject.activeSelf);
            foreach (ParticleSystem system in streak.ParticleSystemList) Assert.True(system.enableEmission, "use " + use);
            Host.Seconds(1.05f);
            Assert.False(streak.gameObject.activeSelf);
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AStreakWhoseShipGoesWithinASecondIsBackInItsPoolSwitchedOff()
    {
        Build(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, true);
        Host.Frame();
        _particles.LaunchDashStreakParticle(PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE, PlayerShipControlScript.Dash_Direction.LEFT);
        Host.Frame();
        ParticleDashStreakScript streak = _particles.DashStreakParticlePool[0];
        // Ship one dies while its streak is still running, yet the streak must still return to its
        // folder.
        _one.KillPlayer();
        Host.Seconds(1.05f);
        Assert.Same(_folders["_dashStreak"], streak.ParticleTransform.parent);
        Assert.False(streak.gameObject.activeSelf);

        // The next dash takes it again.
        _particles.LaunchDashStreakParticle(PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO, PlayerShipControlScript.Dash_Direction.UP);
        Host.Frame();
        Assert.Same(_two.ShipTransform, streak.ParticleTransform.parent);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ShipTwoAndTheFusedShipExplodeInTheirOwnColourOfLight()
    {
        Build(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.SURVIVAL, true);
        Host.Frame();
        // Ship two starts in colour 2, so its burst is lit with colour 2.
        _two.KillPlayer();
        Host.Frame();
        Assert.Equal(_parameters.CurrentColour2, Active("_shipDestruction").GetComponent<Light>().color);
        Host.Seconds(0.55f);
        // Launched directly for the fused ship, whose burst light must match that ship's current
        // colour.
        _particles.LaunchShipDestructionParticle(PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION);
        Host.Frame();
        Assert.Equal(_fusion.GetCurrentColour(), Active("_shipDestruction").GetComponent<Light>().color);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DisableAllSwitchesOffEveryEntryOfItsPool()
    {
        Build(GameplayManagerScript.Current_Game_Type.COOP, GameplayManagerScript.Current_Game_Mode.COLLECT, true);
        // Every entry is switched on first, so each DisableAll call has entries to switch off.
        foreach (Transform folder in _folders.Values)
            foreach (Transform child in folder) child.gameObject.SetActive(true);
        _particles.DisableAllDashParticles();
        _particles.DisableAllDashStreakParticles();
        _particles.DisableAllFusionCallParticles();
        _particles.DisableAllFusionParticles();
        _particles.DisableAllShipDestructionParticles();
        _particles.DisableAllBreakFusionParticles();
        _particles.DisableAllColourChangeParticles();
        _particles.DisableAllOctahedronTakenParticles();
        foreach (Transform folder in _folders.Values)
            foreach (Transform child in folder) Assert.False(child.gameObject.activeSelf, child.name);
    }

    [Fact]
    public void AutoDestroyParticleGoesAfterItsTimeOrWhenDisabled()
    {
        GameObject timed = null, disabled = null;
        Host.Build(() =>
        {
            timed = new GameObject("Timed");
            // The timed object lives 1 s: it is still there at 0.9 s and gone by 1.1 s.
            timed.AddComponent<AutoDestroyParticle>()._deathTime = 1f;
            disabled = new GameObject("Disabled");
            // A 10 s death time, far longer than the test; being disabled alone must remove it
            // within a frame.
            disabled.AddComponent<AutoDestroyParticle>()._deathTime = 10f;
        });
        Host.Seconds(0.9f);
        Assert.True(timed != null);
        disabled.SetActive(false);
        Host.Frame();
        Assert.True(disabled == null);
        Host.Seconds(0.2f);
        Assert.True(timed == null);
    }
}
