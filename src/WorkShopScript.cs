/*
 * Describes one workshop piece: editor-set links to a game mode, difficulty and type, tags, timed
 * stages, gaps before and after, size, invoke time bounds, and spawn points for lifes and orbs.
 * Its integer Weight is clamped to the range 0–100 by IncreaseWeight and DecreaseWeight, while
 * InitializeWeight stores any value. Awake caches the GameManagerScript instance, stores its own
 * transform, registers itself as ParentWorkShop on its load trigger, resets Weight to 100 and
 * rebuilds the life-position transform list when it is out of step with the GameObject list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class WorkShopScript : MonoBehaviour
{
    public enum WorkShop_Tag {FUSION_ONLY, UNFUSION_ONLY}

    /// <summary>
    /// This must be assigned, because Awake writes the back-reference onto it.
    /// </summary>
    [SerializeField] private WorkShopLoadTriggerScript _loadingWSTrigger;
    [SerializeField] private Transform _nextWorkShopTransform;
    [SerializeField] private Transform _workShopTransform;
    private bool _isActivated;
    private bool _showTags;
    private bool _showLifesPositions;
    private bool _showWSStage;
    private bool _showWSLifesPosition;
    private bool _showOrbsPositions;

    [SerializeField] private List<EnvironnementOjectScript> _WSObjectsScript;
    [SerializeField] private List<GameObject> _WSGObjects;
    /// <summary>
    /// Source list for _WSLifesPositionsAsTransform, which Awake rebuilds from it.
    /// </summary>
    [SerializeField] private List<GameObject> _WSLifePositionsAsGO;
    [SerializeField] private List<Transform> _WSLifesPositionsAsTransform;
    [SerializeField] private List<OctahedronPositionScript> _WSOrbPositions;

    [SerializeField] private GameplayManagerScript.Current_Game_Mode _gameModeLinked;
    [SerializeField] private GameplayManagerScript.Current_Game_Difficulty _gameDifficultyLinked;
    [SerializeField] private GameplayManagerScript.Current_Game_Type _gameTypeLinked;

    [SerializeField] private float _minimumInvokeTime;
    [SerializeField] private float _maximumInvokeTime;
    [SerializeField] private float _WSSize;
    [SerializeField] private Transform _nextWorkShopPosition;
    [SerializeField] private List<WorkShop_Tag> _tagLists;
    [SerializeField] private List<WorkShopStage> _stageList;
    [SerializeField] private float _gapBefore;
    [SerializeField] private float _gapAfter;

    /// <summary>
    /// Not serialized, so every Awake starts it at 100, the upper bound kept by IncreaseWeight.
    /// </summary>
    private int _weight;
    private GameManagerScript _gameManager;

    public WorkShopLoadTriggerScript LoadingWSTrigger { get { return _loadingWSTrigger; } set { _loadingWSTrigger = value; } }
    public GameplayManagerScript.Current_Game_Mode GameModeLinked { get { return _gameModeLinked; } set { _gameModeLinked = value; } }
    public GameplayManagerScript.Current_Game_Difficulty GameDifficultyLinked { get { return _gameDifficultyLinked; } set { _gameDifficultyLinked = value; } }
    public GameplayManagerScript.Current_Game_Type GameTypeLinked { get { return _gameTypeLinked; } set { _gameTypeLinked = value; } }
    public Transform WorkShopTransform { get { return _workShopTransform; } set { _workShopTransform = value; } }
    public float MinimumInvokeTime { get { return _minimumInvokeTime; } set { _minimumInvokeTime = value; } }
    public float MaximumInvokeTime { get { return _maximumInvokeTime; } set { _maximumInvokeTime = value; } }
    public float WSSize { get { return _WSSize; } set { _WSSize = value; } }
    public List<WorkShop_Tag> TagLists { get { return _tagLists; } set { _tagLists = value; } }
    public List<WorkShopStage> StageList { get { return _stageList; } set { _stageList = value; } }
    public bool ShowTags { get { return _showTags; } set { _showTags = value; } }
    public bool ShowWSStage { get { return _showWSStage; } set { _showWSStage = value; } }
    public bool ShowLifesPositions { get { return _showLifesPositions; } set { _showLifesPositions = value; } }
    public bool ShowOrbsPositions { get { return _showOrbsPositions; } set { _showOrbsPositions = value; } }
    public Transform NextWorkShopPosition { get { return _nextWorkShopPosition; } set { _nextWorkShopPosition = value; } }
    public List<EnvironnementOjectScript> WSObjectsScript { get { return _WSObjectsScript; } set { _WSObjectsScript = value; } }
    public List<GameObject> WSGObjects { get { return _WSGObjects; } set { _WSGObjects = value; } }
    public List<GameObject> WSLifesPositionsAsGO { get { return _WSLifePositionsAsGO; } set { _WSLifePositionsAsGO = value; } }
    public List<Transform> WSLifesPositionsAsTransform { get { return _WSLifesPositionsAsTransform; } set { _WSLifesPositionsAsTransform = value; } }
    public List<OctahedronPositionScript> WSOrbPositions { get { return _WSOrbPositions; } set { _WSOrbPositions = value; } }
    public float GapBefore { get { return _gapBefore; } set { _gapBefore = value; } }
    public float GapAfter { get { return _gapAfter; } set { _gapAfter = value; } }
    public int Weight { get { return _weight; } set { _weight = value; } }

    void Awake() 
    {
        _gameManager = GameManagerScript.Instance;
        WorkShopTransform = transform;
        LoadingWSTrigger.ParentWorkShop = this;
        Weight = 100;

        // Only the counts are compared. For example, 3 GameObjects and 0 transforms trigger a
        // rebuild, but equal counts leave the transform list as it was.
        if (_WSLifePositionsAsGO.Count != _WSLifesPositionsAsTransform.Count)
        {
            _WSLifesPositionsAsTransform.Clear();

            // Every entry must be non-null, because each one's transform is read.
            for (int i = 0; i < _WSLifePositionsAsGO.Count; i++)
                _WSLifesPositionsAsTransform.Add(_WSLifePositionsAsGO[i].transform);
        }
    }

    /// <summary>
    /// Linear scan; an empty TagLists gives false, and a duplicated tag still gives true.
    /// </summary>
    public bool CheckIfSpecificTagIsAssigned(WorkShop_Tag CheckTags)
    {
        for (int i = 0; i < TagLists.Count; i++)
        {
            if (TagLists[i] == CheckTags)
                return true;
        }

        return false;
    }

    public Vector3 GetRandomLifesPosition()
    {
        if (WSLifesPositionsAsTransform.Count > 0)
            return WSLifesPositionsAsTransform[UnityEngine.Random.Range(0, WSLifesPositionsAsTransform.Count)].position;

        // Vector3.zero is returned when no positions exist, so callers cannot tell this apart from
        // a real spawn point at the origin.
        return Vector3.zero;
    }

    public void IncreaseWeight(int Value)
    {
        Weight += Value;

        // Only the top is clamped here; for example, 90 + 20 gives 110, which becomes 100.
        if (Weight > 100)
            Weight = 100;
    }

    public void DecreaseWeight(int Value)
    {
        Weight -= Value;

        // For example, 10 − 25 gives −15, which becomes 0.
        if (Weight < 0)
            Weight = 0;
    }

    public void InitializeWeight(int Value)
    {
        // Unlike the two methods above, this stores Value as given, without clamping.
        Weight = Value;
    }
}

/// <summary>
/// One entry of a workshop's StageList, pairing a stage kind with a float Time set in the
/// inspector.
/// </summary>
[Serializable]
public class WorkShopStage
{
    public enum StageType { INVOKE, REMOVE };

    [SerializeField] public StageType Type;
    [SerializeField] public float Time;
}
