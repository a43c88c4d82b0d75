/*
 * Keeps fixed-size pools of particle effect objects, one list per effect, builds them in Awake to
 * suit the current game type and mode, and hands them out when gameplay asks for an effect. Each
 * public Launch method turns a player ID into a ship transform or position, a rotation and a
 * colour gradient. It then calls a private GetAndEmit method, which takes the first pooled object
 * whose game object is inactive, switches it on and starts that object's EmitParticle coroutine.
 * When every pooled object is busy, a one-off copy is instantiated from the prefab and destroyed
 * on a timer instead of joining the pool. An inactive game object is what marks a pooled particle
 * as free, so the Initialize methods switch new objects off and the DisableAll methods hand a
 * whole pool back at once. The scratch fields and the _isOk flag are shared by all launchers and
 * are overwritten on each launch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Handles the pooling system for all particles
[System.Serializable]
public class ParticleManagerScript : MonoBehaviour {

    #region Private Fields
    /// <summary>
    /// One list per pooled effect. A list stays null until its Initialize method runs, and Awake
    /// only builds the lists the current game type uses. Within a list, an entry whose game object
    /// is inactive is free to be reused.
    /// </summary>
    private List<ParticleScript> _dashParticlePool, _fusionCallParticlePool, _fusionParticlePool, _shipDestructionParticlePool, _breakFusionParticlePool,
        _colourChangeParticlePool, _respawnParticlePool, _octahedronTakenParticlePool;
    /// <summary>
    /// Typed as the streak script so the dash streak launcher can call its EmitParticle overload,
    /// which takes a player transform, a duration and a player ID.
    /// </summary>
    private List<ParticleDashStreakScript> _dashStreakParticlePool;

    /// <summary>
    /// One prefab per effect. Both the pooled objects and the overflow copies made when a pool is
    /// exhausted are instantiated from the same prefab.
    /// </summary>
    [SerializeField]
    private GameObject _dashParticlePrefab, _fusionCallParticlePrefab, _shipDestructionParticlePrefab, _breakFusionParticlePrefab, _colourChangeParticlePrefab,
        _respawnParticlePrefab, _fusionParticlePrefab, _octahedronTakenParticlePrefab, _dashStreakParticlePrefab;
    /// <summary>
    /// Parents for the pooled objects of each effect. Overflow copies are never put under these
    /// folders. The dash streak folder also takes streaks back once InitializeParticleParent has
    /// run for them.
    /// </summary>
    [SerializeField]
    private Transform _dashParticleFolder, _fusionCallParticleFolder, _shipDestructionParticleFolder, _breakFusionParticleFolder, _colourChangeParticleFolder,
        _respawnParticleFolder, _fusionParticleFolder, _octahedronTakenParticleFolder, _dashStreakParticleFolder;

    /// <summary>
    /// Shared result flag for the GetAndEmit methods. Each of them sets it to false, sets it to
    /// true once a free pooled object is found, and reads it afterwards to decide whether to
    /// instantiate an overflow copy.
    /// </summary>
    private bool _isOk;

    /// <summary>
    /// Source of the player ships, the game type and mode, and the colour settings. Awake reads the
    /// game type from it, and every launcher reads players or gradients through it.
    /// </summary>
    private GameManagerScript _gameManager;

    /// <summary>
    /// Component of the most recent overflow copy. It is only read inside the call that sets it and
    /// is simply overwritten by the next overflow.
    /// </summary>
    private ParticleScript TempParticle;
    /// <summary>
    /// Euler rotation picked from the dash direction. Because it is a field, a direction outside
    /// the four handled keeps whatever value the previous launch left here.
    /// </summary>
    private Vector3 TempRotation;
    /// <summary>
    /// Spawn position for the dash particle, reset and rebuilt on each dash launch.
    /// </summary>
    private Vector3 TempPosition;
    /// <summary>
    /// Gradient read from the chosen ship just before emission and passed straight on to the
    /// GetAndEmit method.
    /// </summary>
    private Gradient TempGradient;
    #endregion


    #region Main Methods
    /// <summary>
    /// Builds only the pools the current game type needs, with sizes fixed here. COOP builds fusion
    /// call 5, break fusion 5, ship destruction 4, fusion 4, dash 11, dash streak 11 and colour
    /// change 4, plus octahedron taken 12 in COLLECT mode. SOLO builds ship destruction 2, dash 8,
    /// dash streak 8 and colour change 6, plus octahedron taken 6 in COLLECT mode. MENU builds
    /// colour change 2 only. A pool that is not built stays null, so its launcher and DisableAll
    /// method can only be used in a game type that builds it.
    /// </summary>
    void Awake()
    {
        //Set up menu game
        if (GameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.COOP)
        {
            // The fusion call and break fusion pools are built only for COOP, because only the
            // co-op ships trigger those effects in the launchers below.
            InitializeFusionCallPool(5);

            InitializeBreakFusionPool(5);

            // Four destruction particles for COOP, against two for SOLO.
            InitializeShipDestructionPool(4);

            // The fusion pool is also COOP only, so LaunchFusionParticle relies on this branch
            // having run.
            InitializeFusionPool(4);

            //If Octahedron is used, then this particle is used in game as well
            if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                // The octahedron taken pool exists only in COLLECT mode. In any other mode the
                // list stays null and LaunchOctahedronTakenParticle cannot be used.
                InitializeOctahedronTakenPool(12);
            }

            // The dash and dash streak pools get the same size in each game type: 11 in COOP and 8
            // in SOLO.
            InitializeDashParticle(11);

            InitializeDashStreakParticle(11);

            // The colour change pool is the one pool every listed game type builds, so its
            // launchers work in MENU, SOLO and COOP.
            InitializeColourChangePool(4);
        }

        else if (GameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.SOLO)
        {
            // SOLO builds no fusion call, break fusion or fusion pools, so those launchers are for
            // COOP only.
            InitializeShipDestructionPool(2);

            //If Octahedron is used, then this particle is used in game as well
            if (_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
            {
                InitializeOctahedronTakenPool(6);
            }

            InitializeDashParticle(8);

            InitializeDashStreakParticle(8);

            InitializeColourChangePool(6);
        }

        //Set up menu screen
        else if (GameManager.GameplayManager.CurrentGameType == GameplayManagerScript.Current_Game_Type.MENU)
        {
            // The menu screen only needs the colour change effect, so every other list stays null
            // in MENU.
            InitializeColourChangePool(2);
        }
    }
    #endregion


    #region Getters & Setters
    /// <summary>
    /// Plain accessors over the pool lists. The dash, dash streak, fusion call, ship destruction
    /// and break fusion Initialize methods assign through these properties, while the others write
    /// the fields directly. Assigning a new list through a setter does not destroy the objects in
    /// the old list.
    /// </summary>
    public List<ParticleScript> DashParticlePool
    {
        get { return _dashParticlePool; }
        set { _dashParticlePool = value; }
    }

    public List<ParticleDashStreakScript> DashStreakParticlePool
    {
        get { return _dashStreakParticlePool; }
        set { _dashStreakParticlePool = value; }
    }

    public List<ParticleScript> FusionCallParticlePool
    {
        get { return _fusionCallParticlePool; }
        set { _fusionCallParticlePool = value; }
    }

    public List<ParticleScript> ShipDestructionParticlePool
    {
        get { return _shipDestructionParticlePool; }
        set { _shipDestructionParticlePool = value; }
    }

    public List<ParticleScript> BreakFusionParticlePool
    {
        get { return _breakFusionParticlePool; }
        set { _breakFusionParticlePool = value; }
    }

    public List<ParticleScript> ColourChangeParticlePool
    {
        get { return _colourChangeParticlePool; }
        set { _colourChangeParticlePool = value; }
    }

    public List<ParticleScript> RespawnParticlePool
    {
        get { return _respawnParticlePool; }
        set { _respawnParticlePool = value; }
    }

    public List<ParticleScript> FusionParticlePool
    {
        get { return _fusionParticlePool; }
        set { _fusionParticlePool = value; }
    }

    /// <summary>
    /// The manager every launcher reads players and parameters through. Assigning it replaces the
    /// reference used by later launches; the pools already built are left as they are.
    /// </summary>
    public GameManagerScript GameManager
    {
        get { return _gameManager; }
        set { _gameManager = value; }
    }
    #endregion


    #region Particles' Getters & Launchers
    #region Dash Particle - FOR SOLO & COOP
    /// <summary>
    /// Picks a rotation from the dash direction and a spawn point one unit above the chosen ship,
    /// then emits with that ship's gradient. The position is copied as a Vector3, so the particle
    /// stays where the dash began and does not follow the ship. An ID other than the four handled
    /// launches nothing.
    /// </summary>
    public void LaunchDashParticle(PlayerShipControlScript.Player_ID PlayerID, PlayerShipControlScript.Dash_Direction DashDirection)
    {
        if (DashDirection == PlayerShipControlScript.Dash_Direction.LEFT)
        {
            // The rotation is around z only: LEFT gives 90, RIGHT gives -90, UP gives 0 and DOWN
            // gives 180 degrees.
            TempRotation = new Vector3(0, 0, 90f);
        }
        else if (DashDirection == PlayerShipControlScript.Dash_Direction.RIGHT)
        {
            TempRotation = new Vector3(0, 0, -90f);
        }
        else if (DashDirection == PlayerShipControlScript.Dash_Direction.UP)
        {
            TempRotation = new Vector3(0, 0, 0f);
        }
        else if (DashDirection == PlayerShipControlScript.Dash_Direction.DOWN)
        {
            TempRotation = new Vector3(0, 0, 180f);
        }

        // Reset so that no position from an earlier call carries over. Each matching branch then
        // overwrites it.
        TempPosition = new Vector3();

        if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            // The spawn point is the ship position raised by one on y. For example, a ship at (3,
            // 0, -2) emits the dash at (3, 1, -2).
            TempPosition = new Vector3(_gameManager.GameplayManager.PlayerCoopOne.GetPosition.x, _gameManager.GameplayManager.PlayerCoopOne.GetPosition.y + 1f,
            _gameManager.GameplayManager.PlayerCoopOne.GetPosition.z);

            TempGradient = _gameManager.GameplayManager.PlayerCoopOne.GetGradient();

            GetAndEmitPooledDashParticle(TempPosition, TempRotation, TempGradient);
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            TempPosition = new Vector3(_gameManager.GameplayManager.PlayerCoopTwo.GetPosition.x, _gameManager.GameplayManager.PlayerCoopTwo.GetPosition.y + 1f,
            _gameManager.GameplayManager.PlayerCoopTwo.GetPosition.z);

            TempGradient = _gameManager.GameplayManager.PlayerCoopTwo.GetGradient();

            GetAndEmitPooledDashParticle(TempPosition, TempRotation, TempGradient);
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
        {
            TempPosition = new Vector3(_gameManager.GameplayManager.PlayerCoopFusion.GetPosition.x, _gameManager.GameplayManager.PlayerCoopFusion.GetPosition.y + 1f,
            _gameManager.GameplayManager.PlayerCoopFusion.GetPosition.z);

            TempGradient = _gameManager.GameplayManager.PlayerCoopFusion.GetGradient();

            GetAndEmitPooledDashParticle(TempPosition, TempRotation, TempGradient);
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_SOLO)
        {
            TempPosition = new Vector3(_gameManager.GameplayManager.PlayerSolo.GetPosition.x, _gameManager.GameplayManager.PlayerSolo.GetPosition.y + 1f,
            _gameManager.GameplayManager.PlayerSolo.GetPosition.z);

            TempGradient = _gameManager.GameplayManager.PlayerSolo.GetGradient();

            GetAndEmitPooledDashParticle(TempPosition, TempRotation, TempGradient);
        }
    }

    //Get a pooled DASH particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledDashParticle(Vector3 Position, Vector3 Rotation, Gradient NewGradient)
    {
        // Linear scan from index 0, so the lowest-numbered free object is always reused first. If
        // none is free, a throwaway copy is made and the pool keeps its size.
        _isOk = false;

        for (int i = 0; i < _dashParticlePool.Count; i++)
        {
            // A pooled object counts as free while its game object is inactive. activeInHierarchy
            // is also false for every entry when the folder above them is inactive.
            if (!_dashParticlePool[i].gameObject.activeInHierarchy)
            {
                // The rotation is applied to the transform before the object is switched on, so it
                // is already facing the dash direction when emission starts.
                _dashParticlePool[i].ParticleTransform.eulerAngles = Rotation;

                // Unity cannot start a coroutine on an inactive game object, so activation has to
                // come before StartCoroutine.
                _dashParticlePool[i].gameObject.SetActive(true);

                // The coroutine is started on the particle itself rather than on this manager, so
                // it stops if that particle object is deactivated or destroyed.
                _dashParticlePool[i].StartCoroutine(_dashParticlePool[i].EmitParticle(Position, Rotation, NewGradient, false, false));

                _isOk = true;

                break;
            }
        }

        if (!_isOk)
        {
            // Overflow copy: created at the origin, left without a folder and never added to the
            // list, so later launches still only scan the original pool.
            GameObject newObject = (GameObject)Instantiate(_dashParticlePrefab, Vector3.zero, Quaternion.identity);

            TempParticle = newObject.GetComponent <ParticleScript>();

            newObject.SetActive(true);

            TempParticle.StartCoroutine(TempParticle.EmitParticle(Position, Rotation, NewGradient, false, false));

            // The copy removes itself after the prefab's LifeTime seconds, so each burst beyond
            // the pool size costs one instantiate and one destroy.
            Destroy(newObject, TempParticle.LifeTime);
        }
    }

    //Initialize pool adding the needed number of DASH particle objects
    private void InitializeDashParticle(int PoolSize)
    {
        // Calling this again rebuilds the pool: existing entries are destroyed at once and null
        // entries, whose objects are already gone, are skipped. DestroyImmediate removes them
        // before the new objects are created under the same names.
        if (DashParticlePool != null)
        {
            for (int i = 0; i < DashParticlePool.Count; i++)
            {
                if (DashParticlePool[i] != null)
                {
                    DestroyImmediate(DashParticlePool[i].gameObject);
                }
            }
        }

        // A fresh list replaces the old one, so the pool ends up holding exactly PoolSize objects
        // however many it held before.
        DashParticlePool = new List<ParticleScript>(); 

        // Each index becomes part of the object name. PoolSize 11 gives "Dash Particle 0" through
        // "Dash Particle 10" under the dash folder.
        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_dashParticlePrefab, Vector3.zero, Quaternion.identity);

            DashParticlePool.Add(newObject.GetComponent <ParticleScript>());

            newObject.transform.SetParent(_dashParticleFolder);

            newObject.name = "Dash Particle " + i;

            //Systems active by default
            DashParticlePool[DashParticlePool.Count - 1].PPScript.emit = true;
            // These settings are written once here and not on each launch, so every reuse of the
            // object keeps them.
            DashParticlePool[DashParticlePool.Count - 1].PPScript.loop = false;
            DashParticlePool[DashParticlePool.Count - 1].PPScript.disableOnDone = false;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL DASH PARTICLES GAME OBJECTS
    public void DisableAllDashParticles()
    {
        // Switches every surviving entry off, which marks them all free for the next scan.
        // Overflow copies are not in the list and run on until their own Destroy.
        for (int i = 0; i < DashParticlePool.Count; i++)
        {
            if (DashParticlePool[i] != null)
            {
                DashParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion
    #region Dash Streak Particle 
    /// <summary>
    /// Unlike the dash particle, this passes the ship's transform rather than a copied position, so
    /// the streak can move with the ship. Any ID that is not one of the three co-op IDs is treated
    /// as the solo ship.
    /// </summary>
    public void LaunchDashStreakParticle(PlayerShipControlScript.Player_ID PlayerID, PlayerShipControlScript.Dash_Direction DashDirection)
    {
        PlayerShipControlScript TargetPlayer;

        if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            TargetPlayer = _gameManager.GameplayManager.PlayerCoopOne;
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            TargetPlayer = _gameManager.GameplayManager.PlayerCoopTwo;
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
        {
            TargetPlayer = _gameManager.GameplayManager.PlayerCoopFusion;
        }

        else
        {
            TargetPlayer = _gameManager.GameplayManager.PlayerSolo;
        }


        // Same direction-to-angle mapping as the dash particle: a DOWN dash turns the streak to
        // 180 degrees around z.
        if (DashDirection == PlayerShipControlScript.Dash_Direction.LEFT)
        {
            TempRotation = new Vector3(0, 0, 90f);
        }
        else if (DashDirection == PlayerShipControlScript.Dash_Direction.RIGHT)
        {
            TempRotation = new Vector3(0, 0, -90f);
        }
        else if (DashDirection == PlayerShipControlScript.Dash_Direction.UP)
        {
            TempRotation = new Vector3(0, 0, 0f);
        }
        else if (DashDirection == PlayerShipControlScript.Dash_Direction.DOWN)
        {
            TempRotation = new Vector3(0, 0, 180f);
        }

        // The gradient comes from the ship picked above, so a co-op ship's streak carries that
        // ship's colours.
        TempGradient = TargetPlayer.GetGradient();

        GetAndEmitPooledDashStreakParticle(TargetPlayer.ShipTransform, TempRotation, TempGradient, PlayerID);
    }

    //Get a pooled DASH STREAK particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledDashStreakParticle(Transform PlayerTransform, Vector3 Rotation, Gradient NewGradient, PlayerShipControlScript.Player_ID PlayerID)
    {
        // Same free-object scan as the other pools, but the chosen streak is also moved under the
        // ship and given a timed return to its folder.
        _isOk = false;

        for (int i = 0; i < _dashStreakParticlePool.Count; i++)
        {
            if (!_dashStreakParticlePool[i].gameObject.activeInHierarchy)
            {
                // The rotation is set before reparenting. SetParent keeps the world rotation by
                // default, so the angle holds once the streak is under the ship.
                _dashStreakParticlePool[i].ParticleTransform.eulerAngles = Rotation;

                // The streak is parented to the ship and moved onto it so it travels with the
                // dash. InitializeParticleParent moves it back into the streak folder, switched
                // off, after 1 second.
                _dashStreakParticlePool[i].ParticleTransform.SetParent(PlayerTransform);

                _dashStreakParticlePool[i].ParticleTransform.position = PlayerTransform.position;

                // Activated after the move, so the streak never shows at its old folder position.
                _dashStreakParticlePool[i].gameObject.SetActive(true);

                // The duration of 1 second passed here matches the delay given to
                // InitializeParticleParent just below, so emission and the return to the folder
                // line up.
                _dashStreakParticlePool[i].StartCoroutine(_dashStreakParticlePool[i].EmitParticle(PlayerTransform, Rotation, NewGradient, 1f, PlayerID, false, false));

                // Started on this manager and not on the streak, for the reasons given on
                // InitializeParticleParent. After the delay the streak is inactive again and
                // therefore free in this pool.
                StartCoroutine(InitializeParticleParent(_dashStreakParticlePool[i], _dashStreakParticleFolder, 1f));

                _isOk = true;

                break;
            }
        }

        if (!_isOk)
        {
            // The overflow streak is instantiated at the origin, with the same prefab as the pool.
            GameObject newObject = (GameObject)Instantiate(_dashStreakParticlePrefab, Vector3.zero, Quaternion.identity);

            // Read as the streak script so its per-player EmitParticle is the one called.
            ParticleDashStreakScript TempStreak = newObject.GetComponent<ParticleDashStreakScript>();
            TempParticle = TempStreak;

            newObject.SetActive(true);

            // Parented to the ship like the pooled streaks, so it travels with the dash until it
            // is destroyed.
            TempParticle.ParticleTransform.SetParent(PlayerTransform);

            TempStreak.StartCoroutine(TempStreak.EmitParticle(PlayerTransform, Rotation, NewGradient, 1f, PlayerID, false, false));

            // The overflow streak is destroyed at the same 1 second as its reparenting, which
            // then skips it.
            StartCoroutine(InitializeParticleParent(TempParticle, _dashStreakParticleFolder, 1f));

            // Destroyed after a fixed 1 second, the same as the streak duration, rather than after
            // the prefab's LifeTime as the other overflow copies are.
            Destroy(newObject, 1f);
        }
    }

    //Initialize pool adding the needed number of DASH STREAK particle objects
    private void InitializeDashStreakParticle(int PoolSize)
    {
        // Rebuilds the streak pool like the other Initialize methods. Unlike them, it leaves the
        // PPScript emit, loop and disableOnDone settings as the prefab has them.
        if (DashStreakParticlePool != null)
        {
            for (int i = 0; i < DashStreakParticlePool.Count; i++)
            {
                if (DashStreakParticlePool[i] != null)
                {
                    DestroyImmediate(DashStreakParticlePool[i].gameObject);
                }
            }
        }

        // Replaced by a new empty list, so a second call ends with exactly PoolSize streaks.
        DashStreakParticlePool = new List<ParticleDashStreakScript>();

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_dashStreakParticlePrefab, Vector3.zero, Quaternion.identity);

            DashStreakParticlePool.Add(newObject.GetComponent<ParticleDashStreakScript>());

            newObject.transform.SetParent(_dashStreakParticleFolder);

            newObject.name = "Dash Streak Particle " + i;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL DASH STREAK PARTICLES GAME OBJECTS
    public void DisableAllDashStreakParticles()
    {
        // Only switches streaks off. A streak still under a ship is not moved back here; that
        // happens when its pending InitializeParticleParent finishes.
        for (int i = 0; i < DashStreakParticlePool.Count; i++)
        {
            if (DashStreakParticlePool[i] != null)
            {
                DashStreakParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Fusion Call Particle - COOP
    /// <summary>
    /// Only the two separate co-op ships can call for fusion. The energy transfer runs from the
    /// caller's ship towards the other ship, in the caller's colour from the parameters manager.
    /// The fused and solo IDs launch nothing.
    /// </summary>
    public void LaunchFusionCallParticle(PlayerShipControlScript.Player_ID PlayerID)
    {
        if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE || PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
            {
                TempPosition = _gameManager.GameplayManager.PlayerCoopOne.GetPosition;

                TempGradient = _gameManager.GameplayManager.PlayerCoopOne.GetGradient();

                // Player one calls, so the manipulator target is player two's ship and the tint is
                // CurrentColour1. The branch below mirrors this with the roles swapped.
                GetAndEmitPooledFusionCallEnergyTransferParticle(_gameManager.GameplayManager.PlayerCoopOne.ShipTransform, _gameManager.GameplayManager.PlayerCoopTwo.ShipTransform,
                    Vector3.zero, _gameManager.GameplayManager.PlayerCoopOne.GetGradient(), _gameManager.ParametersManager.CurrentColour1);
            }
            else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
            {
                TempPosition = _gameManager.GameplayManager.PlayerCoopTwo.GetPosition;

                TempGradient = _gameManager.GameplayManager.PlayerCoopTwo.GetGradient();

                GetAndEmitPooledFusionCallEnergyTransferParticle(_gameManager.GameplayManager.PlayerCoopTwo.ShipTransform, _gameManager.GameplayManager.PlayerCoopOne.ShipTransform,
                    Vector3.zero, _gameManager.GameplayManager.PlayerCoopTwo.GetGradient(), _gameManager.ParametersManager.CurrentColour2);
            }
        }
    }

    //Get a pooled FUSION CALL particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledFusionCallEnergyTransferParticle(Transform PlayerTransform, Transform ManipulatorTarget, Vector3 Rotation, Gradient NewGradient, Color NewColor)
    {
        // Besides the usual free-object scan, each reused object gets its manipulator target and
        // tint set again, because a pooled object still holds the values from its previous call.
        _isOk = false;

        for (int i = 0; i < FusionCallParticlePool.Count; i++)
        {
            if (!FusionCallParticlePool[i].gameObject.activeInHierarchy)
            {
                FusionCallParticlePool[i].gameObject.SetActive(true);

                // The manipulator is aimed at the receiving ship, with 0 as the index argument,
                // after activation and before emission starts.
                FusionCallParticlePool[i].SetManipulator(ManipulatorTarget, 0);

                // The tint is written to the "_TintColor" material property. The overflow copy
                // below receives the same calls in the same order.
                FusionCallParticlePool[i].ChangeParticleSystemMaterialColour("_TintColor", NewColor);

                FusionCallParticlePool[i].StartCoroutine(FusionCallParticlePool[i].EmitParticle(PlayerTransform, Rotation, NewGradient, true, false));

                _isOk = true;

                break;
            }
        }

        if (!_isOk)
        {
            // The overflow copy is configured just like a pooled one and then destroyed after the
            // prefab's LifeTime.
            GameObject newObject = (GameObject)Instantiate(_fusionCallParticlePrefab, Vector3.zero, Quaternion.identity);

            TempParticle = newObject.GetComponent<ParticleScript>();

            newObject.SetActive(true);

            TempParticle.SetManipulator(ManipulatorTarget, 0);

            TempParticle.ChangeParticleSystemMaterialColour("_TintColor", NewColor);

            TempParticle.StartCoroutine(TempParticle.EmitParticle(PlayerTransform, Rotation, NewGradient, true, false));

            Destroy(newObject, TempParticle.LifeTime);
        }
    }

    //Initialize the pool adding the number of FUSION CALL Particle game objects
    private void InitializeFusionCallPool(int PoolSize)
    {
        if (FusionCallParticlePool != null)
        {
            for (int i = 0; i < FusionCallParticlePool.Count; i++)
            {
                if (FusionCallParticlePool[i] != null)
                {
                    DestroyImmediate(FusionCallParticlePool[i].gameObject);
                }
            }
        }

        FusionCallParticlePool = new List<ParticleScript>();

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_fusionCallParticlePrefab, Vector3.zero, Quaternion.identity);

            FusionCallParticlePool.Add(newObject.GetComponent<ParticleScript>());

            newObject.transform.SetParent(_fusionCallParticleFolder);

            newObject.name = "Fusion Call Energy Transfer Particle " + i;

            //Systems active by default
            FusionCallParticlePool[FusionCallParticlePool.Count - 1].PPScript.emit = true;
            FusionCallParticlePool[FusionCallParticlePool.Count - 1].PPScript.loop = false;
            FusionCallParticlePool[FusionCallParticlePool.Count - 1].PPScript.disableOnDone = false;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL FUSION CALL PARTICLES GAME OBJECTS
    public void DisableAllFusionCallParticles()
    {
        for (int i = 0; i < FusionCallParticlePool.Count; i++)
        {
            if (FusionCallParticlePool[i] != null)
            {
                FusionCallParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Fusion Particle - COOP
    /// <summary>
    /// The fusion effect always uses the fused gradient from the parameters manager and a white
    /// colour, whichever ship transform is passed.
    /// </summary>
    public void LaunchFusionParticle(Transform PlayerTransform)
    {
        GetAndEmitPooledFusionParticle(PlayerTransform, Vector3.zero, Color.white, _gameManager.ParametersManager.CurrentGradientFusion);
    }

    //Get a pooled FUSION particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledFusionParticle(Transform PlayerTransform, Vector3 Rotation, Color NewColor, Gradient NewGradient)
    {
        // Same free-object scan. The EmitParticle overload used here takes a colour as well as the
        // gradient.
        _isOk = false;

        for (int i = 0; i < _fusionParticlePool.Count; i++)
        {
            if (!_fusionParticlePool[i].gameObject.activeInHierarchy)
            {
                _fusionParticlePool[i].gameObject.SetActive(true);

                // The fourth argument is the colour, white from LaunchFusionParticle, followed by
                // the same true and false flags the overflow path passes.
                _fusionParticlePool[i].StartCoroutine(_fusionParticlePool[i].EmitParticle(PlayerTransform, Rotation, NewGradient, NewColor, true, false));

                _isOk = true;

                break;
            }
        }

        if (!_isOk)
        {
            GameObject newObject = (GameObject)Instantiate(_fusionParticlePrefab, Vector3.zero, Quaternion.identity);

            TempParticle = newObject.GetComponent<ParticleScript>();

            newObject.SetActive(true);

            TempParticle.StartCoroutine(TempParticle.EmitParticle(PlayerTransform, Rotation, NewGradient, NewColor, true, false));

            Destroy(newObject, TempParticle.LifeTime);
        }
    }

    //Initialize the pool adding the number of FUSION Particle game objects
    private void InitializeFusionPool(int PoolSize)
    {
        if (_fusionParticlePool != null)
        {
            for (int i = 0; i < _fusionParticlePool.Count; i++)
            {
                if (_fusionParticlePool[i] != null)
                {
                    DestroyImmediate(_fusionParticlePool[i].gameObject);
                }
            }
        }

        _fusionParticlePool = new List<ParticleScript>();

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_fusionParticlePrefab, Vector3.zero, Quaternion.identity);

            _fusionParticlePool.Add(newObject.GetComponent<ParticleScript>());

            newObject.transform.SetParent(_fusionParticleFolder);

            newObject.name = "Fusion Particle " + i;

            //Systems active by default
            _fusionParticlePool[_fusionParticlePool.Count - 1].PPScript.emit = true;
            _fusionParticlePool[_fusionParticlePool.Count - 1].PPScript.loop = false;
            _fusionParticlePool[_fusionParticlePool.Count - 1].PPScript.disableOnDone = false;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL FUSION PARTICLES GAME OBJECTS
    public void DisableAllFusionParticles()
    {
        for (int i = 0; i < _fusionParticlePool.Count; i++)
        {
            if (_fusionParticlePool[i] != null)
            {
                _fusionParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Ship Destruction Particle - FOR SOLO & COOP
    /// <summary>
    /// Any ID other than the three co-op IDs is treated as the solo ship. Each co-op ship is lit
    /// in its own colour; the solo and fused ships supply their current colour for the light.
    /// </summary>
    public void LaunchShipDestructionParticle(PlayerShipControlScript.Player_ID PlayerID)
    {
        // Each branch passes the chosen ship's transform, its gradient and a light colour: from
        // the parameters manager for the two co-op ships, and from the ship itself for the fused
        // and solo ships.
        if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            GetAndEmitPooledShipDestructionParticle(_gameManager.GameplayManager.PlayerCoopOne.ShipTransform, Vector3.zero,
                _gameManager.GameplayManager.PlayerCoopOne.GetGradient(), _gameManager.ParametersManager.CurrentColour1);
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            GetAndEmitPooledShipDestructionParticle(_gameManager.GameplayManager.PlayerCoopTwo.ShipTransform, Vector3.zero,
                _gameManager.GameplayManager.PlayerCoopTwo.GetGradient(), _gameManager.ParametersManager.CurrentColour2);
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
        {
            GetAndEmitPooledShipDestructionParticle(_gameManager.GameplayManager.PlayerCoopFusion.ShipTransform, Vector3.zero,
                _gameManager.GameplayManager.PlayerCoopFusion.GetGradient(), _gameManager.GameplayManager.PlayerCoopFusion.GetCurrentColour());
        }

        else
        {
            GetAndEmitPooledShipDestructionParticle(_gameManager.GameplayManager.PlayerSolo.ShipTransform, Vector3.zero,
                _gameManager.GameplayManager.PlayerSolo.GetGradient(), _gameManager.GameplayManager.PlayerSolo.GetCurrentColour());
        }
    }

    //Get a pooled SHIP DESTRUCTION particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledShipDestructionParticle(Transform PlayerTrasform, Vector3 Rotation, Gradient NewGradient, Color NewLightColor)
    {
        // The light colour is passed into EmitParticle together with the gradient. It is the only
        // per-call setting, so no other state needs resetting on reuse.
        _isOk = false;

        for (int i = 0; i < _shipDestructionParticlePool.Count; i++)
        {
            if (!_shipDestructionParticlePool[i].gameObject.activeInHierarchy)
            {
                _shipDestructionParticlePool[i].gameObject.SetActive(true);

                _shipDestructionParticlePool[i].StartCoroutine(_shipDestructionParticlePool[i].EmitParticle(PlayerTrasform, Rotation, NewGradient, NewLightColor, false, false));

                _isOk = true;

                break;
            }
        }
            
        // The overflow copy gets the same transform, gradient and light colour, and is destroyed
        // after the prefab's LifeTime.
        if (!_isOk)
        {
            GameObject newObject = (GameObject)Instantiate(_shipDestructionParticlePrefab, Vector3.zero, Quaternion.identity);

            TempParticle = newObject.GetComponent<ParticleScript>();

            newObject.SetActive(true);

            TempParticle.StartCoroutine(TempParticle.EmitParticle(PlayerTrasform, Rotation, NewGradient, NewLightColor, false, false));

            Destroy(newObject, TempParticle.LifeTime);
        }
    }

    //Initialize pool adding the needed number of SHIP DESTRUCTION particle objects
    private void InitializeShipDestructionPool(int PoolSize)
    {
        // Rebuilds the pool the same way as the other Initialize methods: immediate destruction of
        // old entries, then PoolSize fresh inactive objects.
        if (ShipDestructionParticlePool != null)
        {
            for (int i = 0; i < ShipDestructionParticlePool.Count; i++)
            {
                if (ShipDestructionParticlePool[i] != null)
                {
                    DestroyImmediate(ShipDestructionParticlePool[i].gameObject);
                }
            }
        }

        ShipDestructionParticlePool = new List<ParticleScript>();

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_shipDestructionParticlePrefab, Vector3.zero, Quaternion.identity);

            ShipDestructionParticlePool.Add(newObject.GetComponent<ParticleScript>());

            newObject.transform.SetParent(_shipDestructionParticleFolder);

            newObject.name = "Ship Destruction Particle " + i;

            //Systems active by default
            ShipDestructionParticlePool[ShipDestructionParticlePool.Count - 1].PPScript.emit = true;
            ShipDestructionParticlePool[ShipDestructionParticlePool.Count - 1].PPScript.loop = false;
            ShipDestructionParticlePool[ShipDestructionParticlePool.Count - 1].PPScript.disableOnDone = false;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL SHIP DESTRUCTION PARTICLES GAME OBJECTS
    public void DisableAllShipDestructionParticles()
    {
        // Marks every destruction particle free. Copies created on overflow are not in this list
        // and are not affected.
        for (int i = 0; i < ShipDestructionParticlePool.Count; i++)
        {
            if (ShipDestructionParticlePool[i] != null)
            {
                ShipDestructionParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Break Fusion Particle - COOP
    /// <summary>
    /// The gradient is always the fused ship's, whatever spawn transform is passed, since the
    /// effect comes from breaking the fused ship.
    /// </summary>
    public void LaunchBreakFusionParticle(Transform ParticleSpawnTransform)
    {
        GetAndEmitPooledBreakFusionParticle(ParticleSpawnTransform, Vector3.zero, _gameManager.GameplayManager.PlayerCoopFusion.GetGradient());
    }

    //Get a pooled BREAK FUSION particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledBreakFusionParticle(Transform ParticleSpawnTransform, Vector3 Rotation, Gradient NewGradient)
    {
        _isOk = false;

        for (int i = 0; i < _breakFusionParticlePool.Count; i++)
        {
            if (!_breakFusionParticlePool[i].gameObject.activeInHierarchy)
            {
                _breakFusionParticlePool[i].gameObject.SetActive(true);

                // The source transform is written on each reuse, because a pooled object still
                // points at the transform from its previous launch.
                _breakFusionParticlePool[i].PPScript.sourceTransform = ParticleSpawnTransform;

                _breakFusionParticlePool[i].StartCoroutine(_breakFusionParticlePool[i].EmitParticle(ParticleSpawnTransform, Rotation, NewGradient, true, false));

                _isOk = true;

                break;
            }
        }

        if (!_isOk)
        {
            GameObject newObject = (GameObject)Instantiate(_breakFusionParticlePrefab, Vector3.zero, Quaternion.identity);

            TempParticle = newObject.GetComponent<ParticleScript>();

            // In the overflow path the source transform is set before activation, so it is already
            // in place when the new object is switched on.
            TempParticle.PPScript.sourceTransform = ParticleSpawnTransform;

            newObject.SetActive(true);

            TempParticle.StartCoroutine(TempParticle.EmitParticle(ParticleSpawnTransform, Rotation, NewGradient, true, false));

            Destroy(newObject, TempParticle.LifeTime);
        }
    }

    //Initialize the pool adding the number of BREAK FUSION Particle game objects
    private void InitializeBreakFusionPool(int PoolSize)
    {
        // Rebuilds the break fusion pool, with the same emit, loop and disableOnDone settings as
        // most other pools.
        if (BreakFusionParticlePool != null)
        {
            for (int i = 0; i < BreakFusionParticlePool.Count; i++)
            {
                if (BreakFusionParticlePool[i] != null)
                {
                    DestroyImmediate(BreakFusionParticlePool[i].gameObject);
                }
            }
        }

        BreakFusionParticlePool = new List<ParticleScript>();

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_breakFusionParticlePrefab, Vector3.zero, Quaternion.identity);

            BreakFusionParticlePool.Add(newObject.GetComponent<ParticleScript>());

            newObject.transform.SetParent(_breakFusionParticleFolder);

            newObject.name = "Break Fusion Particle " + i;

            //Systems active by default
            BreakFusionParticlePool[BreakFusionParticlePool.Count - 1].PPScript.emit = true;
            BreakFusionParticlePool[BreakFusionParticlePool.Count - 1].PPScript.loop = false;
            BreakFusionParticlePool[BreakFusionParticlePool.Count - 1].PPScript.disableOnDone = false;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL BREAK FUSION PARTICLES GAME OBJECTS
    public void DisableAllBreakFusionParticles()
    {
        for (int i = 0; i < BreakFusionParticlePool.Count; i++)
        {
            if (BreakFusionParticlePool[i] != null)
            {
                BreakFusionParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Colour Change Particle - FOR MENU, SOLO & COOP
    /// <summary>
    /// Uses the chosen ship's own transform and game object, and its own gradient for the two co-op
    /// ships and the solo ship. The fused ship instead takes the fused gradient from the parameters
    /// manager. An ID other than the four handled launches nothing.
    /// </summary>
    public void LaunchColourChangeParticle(PlayerShipControlScript.Player_ID PlayerID)
    {
        if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            GetAndEmitPooledColourChangeParticle(_gameManager.GameplayManager.PlayerCoopOne.ShipTransform, _gameManager.GameplayManager.PlayerCoopOne.gameObject, Vector3.zero,
                _gameManager.GameplayManager.PlayerCoopOne.GetGradient());
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            GetAndEmitPooledColourChangeParticle(_gameManager.GameplayManager.PlayerCoopTwo.ShipTransform, _gameManager.GameplayManager.PlayerCoopTwo.gameObject, Vector3.zero,
                _gameManager.GameplayManager.PlayerCoopTwo.GetGradient());
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_SOLO)
        {
            GetAndEmitPooledColourChangeParticle(_gameManager.GameplayManager.PlayerSolo.ShipTransform, _gameManager.GameplayManager.PlayerSolo.gameObject, Vector3.zero,
                _gameManager.GameplayManager.PlayerSolo.GetGradient());
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
        {
            // The fused ship's effect uses CurrentGradientFusion from the parameters manager
            // rather than the ship's GetGradient.
            GetAndEmitPooledColourChangeParticle(_gameManager.GameplayManager.PlayerCoopFusion.ShipTransform, _gameManager.GameplayManager.PlayerCoopFusion.gameObject, Vector3.zero,
                _gameManager.ParametersManager.CurrentGradientFusion);
        }
    }

    /// <summary>
    /// Overload for any target transform, such as one in a menu. The transform serves as both
    /// emitter and world object, and the gradient is always read from the parameters manager rather
    /// than from a ship.
    /// </summary>
    public void LaunchColourChangeParticle(PlayerShipControlScript.Player_ID PlayerID, Transform TargetTransform)
    {
        if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            GetAndEmitPooledColourChangeParticle(TargetTransform, TargetTransform.gameObject, Vector3.zero,
                _gameManager.ParametersManager.CurrentGradient1);
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            GetAndEmitPooledColourChangeParticle(TargetTransform, TargetTransform.gameObject, Vector3.zero,
                _gameManager.ParametersManager.CurrentGradient2);
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_SOLO)
        {
            GetAndEmitPooledColourChangeParticle(TargetTransform, TargetTransform.gameObject, Vector3.zero,
                _gameManager.ParametersManager.CurrentGradientFusion); 
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
        {
            GetAndEmitPooledColourChangeParticle(TargetTransform, TargetTransform.gameObject, Vector3.zero,
                _gameManager.ParametersManager.CurrentGradientFusion);
        }
    }

    //Get a pooled COLOUR CHANGE particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledColourChangeParticle(Transform PlayerTransform, GameObject PlayerGO, Vector3 Rotation, Gradient NewGradient)
    {
        // Same free-object scan. A reused object has its world object and manipulator set again,
        // because both still hold the target of its previous launch.
        _isOk = false;

        for (int i = 0; i < _colourChangeParticlePool.Count; i++)
        {
            if (!_colourChangeParticlePool[i].gameObject.activeInHierarchy)
            {
                _colourChangeParticlePool[i].gameObject.SetActive(true);

                // The particle system is pointed at the target's game object on each reuse.
                _colourChangeParticlePool[i].PPScript.worldObject.gameObject = PlayerGO;

                _colourChangeParticlePool[i].SetManipulator(PlayerTransform, 0);

                _colourChangeParticlePool[i].StartCoroutine(_colourChangeParticlePool[i].EmitParticle(PlayerTransform, Rotation, NewGradient, true, false));

                _isOk = true;

                break;
            }
        }

        if (!_isOk)
        {
            GameObject newObject = (GameObject)Instantiate(_colourChangeParticlePrefab, Vector3.zero, Quaternion.identity);

            TempParticle = newObject.GetComponent<ParticleScript>();

            // In the overflow path the world object and manipulator are set before activation,
            // whereas the pooled path sets them after activation.
            TempParticle.PPScript.worldObject.gameObject = PlayerGO;

            TempParticle.SetManipulator(PlayerTransform, 0);

            newObject.SetActive(true);

            TempParticle.StartCoroutine(TempParticle.EmitParticle(PlayerTransform, Rotation, NewGradient, true, false));

            Destroy(newObject, TempParticle.LifeTime);
        }
    }

    //Initialize the pool adding the number of COLOUR CHANGE Particle game objects
    private void InitializeColourChangePool(int PoolSize)
    {
        // Rebuilds the colour change pool. In MENU this is the only pool that exists, at size 2.
        if (_colourChangeParticlePool != null)
        {
            for (int i = 0; i < _colourChangeParticlePool.Count; i++)
            {
                if (_colourChangeParticlePool[i] != null)
                {
                    DestroyImmediate(_colourChangeParticlePool[i].gameObject);
                }
            }
        }

        _colourChangeParticlePool = new List<ParticleScript>();

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_colourChangeParticlePrefab, Vector3.zero, Quaternion.identity);

            _colourChangeParticlePool.Add(newObject.GetComponent<ParticleScript>());

            newObject.transform.SetParent(_colourChangeParticleFolder);

            newObject.name = "Colour Change Particle " + i;

            //Systems active by default
            _colourChangeParticlePool[_colourChangeParticlePool.Count - 1].PPScript.emit = true;
            _colourChangeParticlePool[_colourChangeParticlePool.Count - 1].PPScript.loop = false;
            _colourChangeParticlePool[_colourChangeParticlePool.Count - 1].PPScript.disableOnDone = false;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL COLOUR CHANGE PARTICLES GAME OBJECTS
    public void DisableAllColourChangeParticles()
    {
        for (int i = 0; i < _colourChangeParticlePool.Count; i++)
        {
            if (_colourChangeParticlePool[i] != null)
            {
                _colourChangeParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Octahedron Taken Particle - FOR SOLO & COOP
    /// <summary>
    /// The burst is emitted at the octahedron's transform and coloured for the player who took it.
    /// The fused ship uses CurrentGradientFusion from the parameters manager rather than its own
    /// GetGradient.
    /// </summary>
    public void LaunchOctahedronTakenParticle(Transform OctahedronTransform, PlayerShipControlScript.Player_ID PlayerID)
    {
        if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_ONE)
        {
            GetAndEmitPooledOctahedronTakenParticle(OctahedronTransform, _gameManager.GameplayManager.PlayerCoopOne.gameObject, _gameManager.GameplayManager.PlayerCoopOne.GetGradient());
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_TWO)
        {
            GetAndEmitPooledOctahedronTakenParticle(OctahedronTransform, _gameManager.GameplayManager.PlayerCoopTwo.gameObject, _gameManager.GameplayManager.PlayerCoopTwo.GetGradient());
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_SOLO)
        {
            GetAndEmitPooledOctahedronTakenParticle(OctahedronTransform, _gameManager.GameplayManager.PlayerSolo.gameObject, _gameManager.GameplayManager.PlayerSolo.GetGradient());
        }

        else if (PlayerID == PlayerShipControlScript.Player_ID.PLAYER_COOP_FUSION)
        {
            GetAndEmitPooledOctahedronTakenParticle(OctahedronTransform, _gameManager.GameplayManager.PlayerCoopFusion.gameObject, _gameManager.ParametersManager.CurrentGradientFusion);
        }
    }

    //Get a pooled OCTAHEDRON TAKEN particle and emit from it, or create one if there is no ready one
    private void GetAndEmitPooledOctahedronTakenParticle(Transform OctahedronTransform, GameObject PlayerGO, Gradient NewGradient)
    {
        // Same free-object scan, with no per-object configuration before emission.
        _isOk = false;

        for (int i = 0; i < _octahedronTakenParticlePool.Count; i++)
        {
            if (!_octahedronTakenParticlePool[i].gameObject.activeInHierarchy)
            {
                _octahedronTakenParticlePool[i].gameObject.SetActive(true);

                // Emits at the octahedron's transform with zero rotation and the player's
                // gradient.
                _octahedronTakenParticlePool[i].StartCoroutine(_octahedronTakenParticlePool[i].EmitParticle(OctahedronTransform, Vector3.zero, NewGradient, false, false));

                _isOk = true;

                break;
            }
        }

        if (!_isOk)
        {
            GameObject newObject = (GameObject)Instantiate(_octahedronTakenParticlePrefab, Vector3.zero, Quaternion.identity);

            TempParticle = newObject.GetComponent<ParticleScript>();

            newObject.SetActive(true);

            TempParticle.StartCoroutine(TempParticle.EmitParticle(OctahedronTransform, Vector3.zero, NewGradient, false, false));

            Destroy(newObject, TempParticle.LifeTime);
        }
    }

    //Initialize the pool adding the number of OCTAHEDRON TAKEN Particle game objects
    private void InitializeOctahedronTakenPool(int PoolSize)
    {
        if (_octahedronTakenParticlePool != null)
        {
            for (int i = 0; i < _octahedronTakenParticlePool.Count; i++)
            {
                if (_octahedronTakenParticlePool[i] != null)
                {
                    DestroyImmediate(_octahedronTakenParticlePool[i].gameObject);
                }
            }
        }

        _octahedronTakenParticlePool = new List<ParticleScript>();

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newObject = (GameObject)Instantiate(_octahedronTakenParticlePrefab, Vector3.zero, Quaternion.identity);

            _octahedronTakenParticlePool.Add(newObject.GetComponent<ParticleScript>());

            newObject.transform.SetParent(_octahedronTakenParticleFolder);

            newObject.name = "Octahedron Taken Particle " + i;

            //Systems active by default
            _octahedronTakenParticlePool[_octahedronTakenParticlePool.Count - 1].PPScript.emit = true;
            // Unlike every other pool here, octahedron particles are set to loop.
            _octahedronTakenParticlePool[_octahedronTakenParticlePool.Count - 1].PPScript.loop = true;
            _octahedronTakenParticlePool[_octahedronTakenParticlePool.Count - 1].PPScript.disableOnDone = false;

            //Game objects are inactive by default
            newObject.SetActive(false);
        }
    }

    //Use this to DISABLE ALL OCTAHEDRON TAKEN PARTICLES GAME OBJECTS
    public void DisableAllOctahedronTakenParticles()
    {
        // Marks every octahedron particle free. Overflow copies are not affected.
        for (int i = 0; i < _octahedronTakenParticlePool.Count; i++)
        {
            if (_octahedronTakenParticlePool[i] != null)
            {
                _octahedronTakenParticlePool[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion
    #endregion


    /// <summary>
    /// Waits InitTime seconds and then moves the particle under Parent, switched off. It runs on
    /// this manager, so it keeps its timing even when started for a particle that is later
    /// destroyed, or whose own coroutines stopped when the ship it was parented to went inactive.
    /// </summary>
    IEnumerator InitializeParticleParent(ParticleScript TargetParticle, Transform Parent, float InitTime)
    {
        // WaitForSeconds runs on scaled time, so the streak's return to its folder is paused along
        // with the game whenever Time.timeScale is 0.
        yield return new WaitForSeconds(InitTime);

        // An overflow streak is destroyed at the same second; then there is nothing to put back.
        if (TargetParticle != null)
        {
            // Moved back under the folder before being switched off. SetParent keeps the world
            // position, so the streak stays where it was, now inactive.
            TargetParticle.ParticleTransform.SetParent(Parent);
            // Once inactive the streak is free again, and the next dash streak launch can take it.
            TargetParticle.gameObject.SetActive(false);
        }
    }
}
