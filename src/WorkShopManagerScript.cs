/*
 * Manages the vertical sequence of level segments (WorkShopScript). It fills an available list
 * from each segment's INVOKE and REMOVE stages, picks the next segment at random, either uniformly
 * or by weight, and stacks it above the current one with a gap. Three slots, previous, current and
 * next, rotate on each placement, and FixedUpdate starts a placement once the upper limit passes
 * the next segment's trigger. Awake either preloads all segments and then places the first one, or
 * only fades the transition panel. Weights persist in PlayerPrefs per game type, mode and
 * difficulty; they are loaded at initialization and saved on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

[System.Serializable]
public class WorkShopManagerScript : MonoBehaviour
{
	#region Attributes
	/// <summary>
	/// All segments. Their order is the order of the saved weights and of the indices used by the
	/// timed stage coroutines.
	/// </summary>
	[SerializeField]
	private List<WorkShopScript> _workShopScriptList;
	/// <summary>
	/// Segments that can currently be picked. InitializeWS and the timed stages fill it, and it is
	/// shrunk for a moment during each pick.
	/// </summary>
	[SerializeField]
	private List<WorkShopScript> _invokableWSScriptList;

	[SerializeField]
	private bool _showWorkShopList;
	/// <summary>
	/// True until the first segment is placed. While it is set, FixedUpdate places nothing and only
	/// the first-load branches of the Display methods act.
	/// </summary>
	[SerializeField]
	private bool _firstLoad;
	[SerializeField]
	private bool _useGlobalGap;
	/// <summary>
	/// Read in Awake to choose between preloading segments and only fading the transition panel.
	/// </summary>
	[SerializeField]
	private bool _canDisplayWS;

	/// <summary>
	/// Base vertical spacing between segments; ApplyGap may widen it from the segments' own gaps.
	/// </summary>
	[SerializeField]
	private float _gap;

	private float _nextGap;

	public delegate void RandomWSDisplayDelegate(Vector3 Position);
	public RandomWSDisplayDelegate DisplayRandomWS;

	private WorkShopScript _currentWSScript;

	/// <summary>
	/// Indices into InvokableWSScriptList at the time each segment was picked, or -1 before a first
	/// segment; ApplyGap checks the current one against -1.
	/// </summary>
	private int _currentWSIndex;
	private int _previousWSIndex;
	private int _nextWSIndex;

	/// <summary>
	/// Sum of the invokable segments' weights, recomputed on each weighted pick.
	/// </summary>
	private int _totalWeight;
	private int _tempRandomIndex;

	private GameManagerScript _gameManager;

	/// <summary>
	/// The three segments in play. Each placement shifts next to current and current to previous,
	/// and the segment leaving the previous slot is deactivated.
	/// </summary>
	private WorkShopScript _currentWS;
	private WorkShopScript _previousWS;
	private WorkShopScript _nextWS;
	private WorkShopScript _tempWS;

	public delegate void WorkshopLoadDelegate();
	/// <summary>
	/// Invoked when either loading path started from Awake ends.
	/// </summary>
	public WorkshopLoadDelegate OnLoadingFinished;

	#endregion

	#region Getters / Setters
	public List<WorkShopScript> WorkShopScriptList
	{
		get
		{
			return _workShopScriptList;
		}
		set
		{
			_workShopScriptList = value;
		}
	}

	public List<WorkShopScript> InvokableWSScriptList
	{
		get
		{
			return _invokableWSScriptList;
		}
		set
		{
			_invokableWSScriptList = value;
		}
	}

	public bool ShowWorkShopList
	{
		get
		{
			return _showWorkShopList;
		}
		set
		{
			_showWorkShopList = value;
		}
	}

	public bool UseGlobalGap
	{
		get
		{
			return _useGlobalGap;
		}
		set
		{
			_useGlobalGap = value;
		}
	}

	private bool _isInitializing;
	public bool IsInitializing
	{
		get{return _isInitializing;}
		set{_isInitializing = value;}
	}

	public float Gap
	{
		get{return _gap;}
		set{_gap = value;}
	}

	public int CurrentWSIndex
	{
		get{return _currentWSIndex;}
		set{_currentWSIndex = value;}
	}

	public bool CanDisplayWS
	{
		get{return _canDisplayWS; }
		set{_canDisplayWS = value;}
	}

	public GameManagerScript GameManager
	{
		get{return _gameManager; }
		set{_gameManager = value;}
	}

	#endregion

	#region Methodes

	public void Awake()
	{
		// _firstLoad is set before PreloadWS starts so that DisplayStartWorkShop takes its
		// first-load branch.
		if(_canDisplayWS)
		{
			_firstLoad = true;
			StartCoroutine(PreloadWS());
		}
		else{StartCoroutine(FadeOutTransitionPanel());}
	}

	public void FixedUpdate()
	{
		if(_nextWS != null && !_firstLoad)
		{
			// A new segment is placed once the upper limit reaches the next segment's trigger
			// height. The placed segment becomes _nextWS, so its own trigger governs the following
			// check.
			if(_gameManager.GameplayManager.LimitUp.position.y >= _nextWS.LoadingWSTrigger.TriggerTransform.position.y && _nextWS.gameObject.activeInHierarchy)
			{
				_gameManager.WorkShopManager.DisplayRandomWorkShopWithWeight(_nextWS.NextWorkShopPosition.position);
			}
		}
	}

	/// <summary>
	/// Weights are loaded first so the reset below applies to saved values. A segment with no
	/// stages is always available. An INVOKE stage with Time 0 makes it available at once, an INVOKE with
	/// a positive Time after that many seconds, and a REMOVE drops it after Time.
	/// </summary>
	public void InitializeWS()
	{
		LoadWSsWeight();
		for(int cptWS = 0; cptWS < WorkShopScriptList.Count; cptWS++)
		{
			if(WorkShopScriptList[cptWS].StageList.Count > 0)
			{
				for(int cptStage = 0; cptStage < WorkShopScriptList[cptWS].StageList.Count; cptStage++)
				{
					// Only segments with stages get this reset: a weight of 30 becomes 100 while
					// 31 is kept. Segments without stages keep their loaded weight.
					if(WorkShopScriptList[cptWS].Weight <= 30)
					{
						WorkShopScriptList[cptWS].Weight = 100;
					}

					if(WorkShopScriptList[cptWS].StageList[cptStage].Type == WorkShopStage.StageType.INVOKE && WorkShopScriptList[cptWS].StageList[cptStage].Time > 0)
					{
						StartCoroutine(AddWSInInvokableListOnMinimumTime(cptWS,WorkShopScriptList[cptWS].StageList[cptStage].Time));
					}
					else if(WorkShopScriptList[cptWS].StageList[cptStage].Type == WorkShopStage.StageType.INVOKE && WorkShopScriptList[cptWS].StageList[cptStage].Time == 0)
					{
						_invokableWSScriptList.Add(WorkShopScriptList[cptWS]);
					}
					else if(WorkShopScriptList[cptWS].StageList[cptStage].Type == WorkShopStage.StageType.REMOVE)
					{
						// A REMOVE stage is scheduled for any Time, zero included.
						StartCoroutine(RemoveWSInInvokableListOnMaximumTime(cptWS,WorkShopScriptList[cptWS].StageList[cptStage].Time));
					}
				}
			}
			else
			{
				_invokableWSScriptList.Add(WorkShopScriptList[cptWS]);
			}
		}
	}

	public IEnumerator PreloadWS()
	{
		IsInitializing = true;
		for(int cpt = 0; cpt < WorkShopScriptList.Count; cpt++)
		{
			WorkShopScriptList[cpt].gameObject.SetActive(true);
			WorkShopScriptList[cpt].transform.position = new Vector3(0,-1000,0);
			// Yields one frame at up to three indices built from Count % 4. With 10 segments, 10 %
			// 4 = 2, so it yields after indices 2, 4 and 6. When Count is a multiple of 4, all
			// three tests match index 0 and only one yield happens there.
			if(cpt == WorkShopScriptList.Count%4)
			{
				yield return 0;
			}
			else if(cpt == WorkShopScriptList.Count%4 + WorkShopScriptList.Count%4)
			{
				yield return 0;
			}
			else if(cpt == WorkShopScriptList.Count%4*2 + WorkShopScriptList.Count%4)
			{
				yield return 0;
			}
		}
		// One more frame passes with all segments active before they are all deactivated again.
		yield return 0;
		for(int cpt = 0; cpt < WorkShopScriptList.Count; cpt++)
		{
			WorkShopScriptList[cpt].gameObject.SetActive(false);
		}
		// The invokable list must be filled here, before DisplayStartWorkShop picks from it.
		InitializeWS();
		IsInitializing = false;
		_gameManager.InterfaceManager.FadeOutBlackScreen();
		// Eight frames pass after the black screen starts fading. Then the first segment is placed
		// 10 units above the upper limit and play starts.
		yield return StartCoroutine(SpecialFunctionsScript.WaitForFrameCoroutine(8));
		DisplayStartWorkShop(new Vector3(_gameManager.GameplayManager.LimitUp.position.x, _gameManager.GameplayManager.LimitUp.position.y + 10.0f, _gameManager.GameplayManager.LimitUp.position.z));
		_gameManager.InterfaceManager.DisableIntro();
		_gameManager.InterfaceManager.ShowHUD();
		_gameManager.GameplayManager.StartSpeedUp();
		_gameManager.GameplayManager.CanPause = true;
		_gameManager.GameplayManager.InitializeTime();
		if(OnLoadingFinished != null)
		{
			OnLoadingFinished();
		}
	}

	public IEnumerator FadeOutTransitionPanel()
	{
		yield return new WaitForSeconds(0.05f);
		_gameManager.GameplayManager.CanPause = true;
		// Sets the time scale back to 1 on this path; PreloadWS does not touch it.
		Time.timeScale = 1;
		_gameManager.InterfaceManager.FadeOutBlackScreen();
		yield return new WaitForSeconds(0.1f);
		_gameManager.InterfaceManager.ShowHUD();
		if(OnLoadingFinished != null)
		{
			OnLoadingFinished();
		}
	}

	public void DisplayRandomWorkShop(Vector3 NextPosition)
	{
		// Does nothing when no segment is invokable.
		if(InvokableWSScriptList.Count > 0)
		{
			if(_gameManager.GameplayManager.LinkedLifeItem != null)
			{_gameManager.GameplayManager.LinkedLifeItem.CheckYPosition();}
			// The first placement picks uniformly, puts the segment exactly at NextPosition with
			// no gap, and leaves previous and current empty.
			if(_firstLoad)
			{
				_nextWSIndex = UnityEngine.Random.Range(0,InvokableWSScriptList.Count);
				_previousWSIndex = -1;
				_currentWSIndex = -1;
				if(_nextWSIndex >= 0)
				{
					InvokableWSScriptList[_nextWSIndex].gameObject.SetActive(true);
				}
				_previousWS = null;
				_currentWS = null;
				_nextWS = InvokableWSScriptList[_nextWSIndex];
				_firstLoad = false;
			}
			else
			{
				// The segment leaving the previous slot is hidden before the slots shift.
				if(_previousWS != null)
				{
					_previousWS.gameObject.SetActive(false);
				}
				_previousWSIndex = _currentWSIndex;
				_currentWSIndex = _nextWSIndex;
				_previousWS = _currentWS;
				_currentWS = _nextWS;
				bool previousWasInvokable = false;
				bool currentWasInvokable = false;
				if(_previousWS != null)
				{
					previousWasInvokable = InvokableWSScriptList.Remove(_previousWS);
				}
				if(_currentWS != null)
				{
					currentWasInvokable = InvokableWSScriptList.Remove(_currentWS);
				}
				// With previous and current taken out, the pick lands on another segment. If A, B
				// and C are invokable and B and C are in play, A is chosen.
				_nextWSIndex = UnityEngine.Random.Range(0,InvokableWSScriptList.Count);
				_nextWS = InvokableWSScriptList[_nextWSIndex];
				// Adding them back only after the pick keeps _nextWSIndex valid, because Add
				// appends at the end and does not shift earlier indices. Only those that were in
				// the list go back, so a timed removal holds.
				if(previousWasInvokable)
				{
					InvokableWSScriptList.Add(_previousWS);
				}
				if(currentWasInvokable)
				{
					InvokableWSScriptList.Add(_currentWS);
				}
				InvokableWSScriptList[_nextWSIndex].gameObject.SetActive(true);
				// ApplyGap runs after the slots shift, since it reads current's GapAfter and
				// next's GapBefore.
				NextPosition = ApplyGap(NextPosition);
			}
			InvokableWSScriptList[_nextWSIndex].transform.position = NextPosition;
			// Orbs are shown only in COLLECT mode.
			if(_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				DisplayWorkShopOrbItems(InvokableWSScriptList[_nextWSIndex]);
			}
		}
	}

	public void DisplayRandomWorkShopWithWeight(Vector3 NextPosition)
	{
		if(InvokableWSScriptList.Count > 0)
		{
			if(_gameManager.GameplayManager.LinkedLifeItem != null)
			{_gameManager.GameplayManager.LinkedLifeItem.CheckYPosition();}
			// In COLLECT mode, the orbs of the segment leaving play are hidden along with it.
			if(_previousWS != null)
			{
				_previousWS.gameObject.SetActive(false);

				if(_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
				{
					_gameManager.OrbPoolManager.HideOrbs(_previousWS);
				}
			}
			_previousWSIndex = _currentWSIndex;
			_currentWSIndex = _nextWSIndex;
			_previousWS = _currentWS;
			_currentWS = _nextWS;
			bool previousWasInvokable = false;
			bool currentWasInvokable = false;
			if(_previousWS != null)
			{
				previousWasInvokable = InvokableWSScriptList.Remove(_previousWS);
			}
			if(_currentWS != null)
			{
				currentWasInvokable = InvokableWSScriptList.Remove(_currentWS);
			}	
			// Weighted pick over the list without previous and current. The index stays valid
			// after the re-adds below, because they append at the end.
			_nextWSIndex = GetRandomWSByWeight();
			_nextWS = InvokableWSScriptList[_nextWSIndex];
			// DecreaseWeight(10) is called on the chosen segment only, before previous and current
			// are added back.
			_nextWS.DecreaseWeight(10);
			// Only those that were in the list go back, so a timed removal holds.
			if(previousWasInvokable)
			{
				InvokableWSScriptList.Add(_previousWS);
			}
			if(currentWasInvokable)
			{
				InvokableWSScriptList.Add(_currentWS);
			}
			InvokableWSScriptList[_nextWSIndex].gameObject.SetActive(true);
			NextPosition = ApplyGap(NextPosition);
			InvokableWSScriptList[_nextWSIndex].transform.position = NextPosition;
			if(_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
			{
				DisplayWorkShopOrbItems(InvokableWSScriptList[_nextWSIndex]);
			}
		}
	}

	/// <summary>
	/// Places the given index instead of a random one, and only on first load; unlike
	/// DisplayStartWorkShop, it shows no orbs. A WSIndex outside the list throws
	/// ArgumentOutOfRangeException at the list indexer.
	/// </summary>
	public void DisplaySpecificStartWorkShop(Vector3 NextPosition,int WSIndex)
	{
		if(InvokableWSScriptList.Count > 0)
		{
			if(_gameManager.GameplayManager.LinkedLifeItem != null)
			{_gameManager.GameplayManager.LinkedLifeItem.CheckYPosition();}
			if(_firstLoad)
			{
				_nextWSIndex = WSIndex;
				_previousWSIndex = -1;
				_currentWSIndex = -1;
				if(_nextWSIndex >= 0)
				{
					InvokableWSScriptList[_nextWSIndex].gameObject.SetActive(true);
				}
				_previousWS = null;
				_currentWS = null;
				_nextWS = InvokableWSScriptList[_nextWSIndex];
				_firstLoad = false;
				InvokableWSScriptList[_nextWSIndex].transform.position = NextPosition;
			}
		}
	}

	public void DisplayStartWorkShop(Vector3 NextPosition)
	{
		if(InvokableWSScriptList.Count > 0)
		{
			if(_gameManager.GameplayManager.LinkedLifeItem != null)
			{_gameManager.GameplayManager.LinkedLifeItem.CheckYPosition();}
			if(_firstLoad)
			{
				// The first segment is drawn by weight, so this must run after InitializeWS has
				// loaded weights and filled the list.
				_nextWSIndex = GetRandomWSByWeight();
				_previousWSIndex = -1;
				_currentWSIndex = -1;
				if(_nextWSIndex >= 0)
				{
					InvokableWSScriptList[_nextWSIndex].gameObject.SetActive(true);
				}
				_previousWS = null;
				_currentWS = null;
				_nextWS = InvokableWSScriptList[_nextWSIndex];
				_firstLoad = false;
				InvokableWSScriptList[_nextWSIndex].transform.position = NextPosition;
				if(_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
				{
					DisplayWorkShopOrbItems(InvokableWSScriptList[_nextWSIndex]);
				}
			}
		}
	}

	public void DisplayWorkShopOrbItems(WorkShopScript TargetWS)
	{
		// Each listed orb position is handed to the orb pool together with its segment; an empty
		// list shows nothing.
		if(TargetWS.WSOrbPositions.Count > 0)
		{
			for(int cpt = 0; cpt < TargetWS.WSOrbPositions.Count; cpt++)
			{
				_gameManager.OrbPoolManager.DisplayOrb(TargetWS.WSOrbPositions[cpt],TargetWS);
			}
		}
	}

	/// <summary>
	/// Draws an integer in [0, total) and walks the list, subtracting weights until the draw falls
	/// inside one. With weights 100, 50 and 30 (total 180), a draw of 120 becomes 20 after the
	/// first segment, which is below 50, so index 1 is returned. _nextWSIndex is overwritten as the
	/// running value.
	/// </summary>
	public int GetRandomWSByWeight()
	{
		_totalWeight = 0;
		for(int cpt = 0; cpt < InvokableWSScriptList.Count; cpt++)
		{
			_totalWeight += InvokableWSScriptList[cpt].Weight;
		}
		_nextWSIndex = UnityEngine.Random.Range(0,_totalWeight);
		for(int cpt = 0; cpt < InvokableWSScriptList.Count; cpt++)
		{
			if(_nextWSIndex < InvokableWSScriptList[cpt].Weight)
			{
				return cpt;
			}
			else
			{
				_nextWSIndex -= InvokableWSScriptList[cpt].Weight;
			}
		}
		// Reached only if the walk ends without a match; the last index is returned.
		return InvokableWSScriptList.Count-1;
	}

	/// <summary>
	/// Uses Gap unless current's GapAfter is larger; only then is next's GapBefore compared, and
	/// the larger of the two is taken. With Gap 5, GapAfter 8 and GapBefore 12, the offset is 12.
	/// With GapAfter 3, it stays 5 even if GapBefore is 20.
	/// </summary>
	private Vector3 ApplyGap(Vector3 NextPosition)
	{
		_nextGap = Gap;
		if(_currentWS.GapAfter > Gap)
		{
			_nextGap = _currentWS.GapAfter;
			if(_nextWS.GapBefore > _currentWS.GapAfter)
			{
				_nextGap = _nextWS.GapBefore;
			}
		}
		// -1 is the value set alongside an empty current slot on first load; in that case the
		// position is returned unchanged.
		if(_currentWSIndex != -1)
		{
			NextPosition = new Vector3(NextPosition.x,NextPosition.y + _nextGap,NextPosition.z);
			return NextPosition;
		}
		return NextPosition;
	}

	/// <summary>
	/// Adds only the base Gap and ignores the per-segment gaps.
	/// </summary>
	private Vector3 ApplyGlobalGap(Vector3 NextPosition)
	{
		NextPosition = new Vector3(NextPosition.x,NextPosition.y + Gap,NextPosition.z);
		return NextPosition;
	}
	
	/// <summary>
	/// Asks the upcoming segment for a life position, or returns Vector3.zero when nothing is
	/// invokable.
	/// </summary>
	public Vector3 GetRandomLifePosition()
	{
		if(InvokableWSScriptList.Count > 0)
		{
			return _nextWS.GetRandomLifesPosition();
		}
		else{return Vector3.zero;}
	}
	
	public void ResortInvokableWorkShops(List<WorkShopScript.WorkShop_Tag> TagList, bool CheckMode)
	{
	}

	/// <summary>
	/// After the wait, adds the segment only if it is not already invokable, and resets its weight
	/// to 100 so it starts with the default chance.
	/// </summary>
	public IEnumerator AddWSInInvokableListOnMinimumTime(int WSIndex,float time)
	{
		yield return new WaitForSeconds(time);
		if(!InvokableWSScriptList.Contains(WorkShopScriptList[WSIndex]))
		{
			_invokableWSScriptList.Add(WorkShopScriptList[WSIndex]);
			WorkShopScriptList[WSIndex].Weight = 100;
		}
	}

	/// <summary>
	/// After removal, the segment and its orbs are hidden only if it was not added back during the
	/// 10-second wait and is not still in play (previous, current or next): placement hides those
	/// itself once they pass.
	/// </summary>
	public IEnumerator RemoveWSInInvokableListOnMaximumTime(int WSIndex,float time)
	{
		yield return new WaitForSeconds(time);
		// Nothing happens if the segment is no longer invokable when the wait ends.
		if(InvokableWSScriptList.Contains(WorkShopScriptList[WSIndex]))
		{
			_invokableWSScriptList.Remove(WorkShopScriptList[WSIndex]);
			yield return new WaitForSeconds(10);
			if(!_invokableWSScriptList.Contains(WorkShopScriptList[WSIndex]) && WorkShopScriptList[WSIndex] != _previousWS && WorkShopScriptList[WSIndex] != _currentWS && WorkShopScriptList[WSIndex] != _nextWS)
			{
				WorkShopScriptList[WSIndex].gameObject.SetActive(false);
				if(_gameManager.GameplayManager.CurrentGameMode == GameplayManagerScript.Current_Game_Mode.COLLECT)
				{
					// Rajout ici pour les orbes qui stagnent quand on supprime un magasin de la liste
					_gameManager.OrbPoolManager.HideOrbs(WorkShopScriptList[WSIndex]);
				}
			}
		}
	}
	
	/// <summary>
	/// Writes the segment count as an Int32, then one Int32 weight per segment in list order. The
	/// bytes are stored as Base64 under a key built from game type, mode and difficulty, so each
	/// combination keeps its own weights.
	/// </summary>
	public void SaveWSsWeight()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
        List<int> SavingWeightWS = new List<int>();

        for (int i = 0; i < WorkShopScriptList.Count; i++)
		{
            SavingWeightWS.Add(WorkShopScriptList[i].Weight);
		}

		bw.Write(SavingWeightWS.Count);
		for (int i = 0; i < SavingWeightWS.Count; i++)
		{
			bw.Write(SavingWeightWS[i]);
		}
		bw.Flush();
		PlayerPrefs.SetString("WSsWeight_"+_gameManager.GameplayManager.CurrentGameType+"_"+_gameManager.GameplayManager.CurrentGameMode+"_"+_gameManager.GameplayManager.CurrentGameDifficulty, Convert.ToBase64String(ms.ToArray()));
	}
	
	/// <summary>
	/// Reads the format written by SaveWSsWeight under the same key. The saved weights apply only
	/// if the stored count equals the current segment count.
	/// </summary>
	public void LoadWSsWeight()
	{
		string stringObject = PlayerPrefs.GetString("WSsWeight_"+_gameManager.GameplayManager.CurrentGameType+"_"+_gameManager.GameplayManager.CurrentGameMode+"_"+_gameManager.GameplayManager.CurrentGameDifficulty);
        List<int> ObjectStoring = null;
        bool Success = false;

        if (!string.IsNullOrEmpty(stringObject))
		{
			try
			{
				BinaryReader br = new BinaryReader(new MemoryStream(Convert.FromBase64String(stringObject)));
				int count = br.ReadInt32();
				if (count >= 0 && count == WorkShopScriptList.Count)
				{
					ObjectStoring = new List<int>(count);
					for (int i = 0; i < count; i++)
					{
						ObjectStoring.Add(br.ReadInt32());
					}
				}
			}
			catch (Exception)
			{
				// A malformed Base64 string or a short stream lands here and falls back to
				// defaults.
				ObjectStoring = null;
			}
            if (ObjectStoring != null && ObjectStoring.Count == WorkShopScriptList.Count)
            {
                Success = true;
                for (int i = 0; i < ObjectStoring.Count; i++)
                {
                    WorkShopScriptList[i].Weight = ObjectStoring[i];
                }
            }
		}
        // On a missing, mismatched or unreadable save, every weight becomes 100 and the defaults
        // are saved at once.
        if (!Success)
        {
            for (int i = 0; i < WorkShopScriptList.Count; i++)
            {
                WorkShopScriptList[i].Weight = 100;
            }
            // Ici sauvegarde
            SaveWSsWeight();
        }
	}

    /// <summary>
    /// Weights changed during play are written when the manager is destroyed.
    /// </summary>
    void OnDestroy()
    {
        SaveWSsWeight();
    }

	#endregion
}
