/*
 * Builds and scrolls a vertical list of song rows, one per song in the sound manager's playlist.
 * LoadAllSongsPanel clears old rows, reuses the template row as song 0 and clones it for each
 * further song. It records all rows in the interface manager's GeneratedSongUIFields list, wires
 * explicit navigation between the rows and a back button, and rebuilds the grid layout and size
 * fitter. The other methods read that shared list. The enable and disable helpers call into the
 * sound manager and then refresh each row's toggle, and the scroll helpers move the panel in
 * 100-unit steps, one row per step, tracking the topmost visible row in _currentTopFieldID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class SongListUIPanelScript : MonoBehaviour {

	/// <summary>
	/// A row already placed as a child of this panel; it becomes song 0 and the source of every
	/// clone, so the cleanup keeps it.
	/// </summary>
	[SerializeField]
	private GameObject _songPanelPrefab;
	/// <summary>
	/// Target of the outer edges of the row navigation, and itself wired down to the first row and
	/// up to the last.
	/// </summary>
	[SerializeField]
	private Selectable _playlistBackButton;



	/// <summary>
	/// Checked by EnableOrDisableCurrentSelection, which acts only when this holds a tagged song
	/// row.
	/// </summary>
	private GameObject _lastSelectedSong;

	private RectTransform _panelRectTransform;
	/// <summary>
	/// Panel y captured in Awake, with row 0 at the top; MoveUpward, MoveDownward, CheckCurrentTop
	/// and the GoTo methods measure from it.
	/// </summary>
	private float _panelYBasePosition;
	/// <summary>
	/// Index of the row shown at the top of the visible window; reset to 0 by each rebuild.
	/// </summary>
	private int _currentTopFieldID;


	private GameManagerScript _gameManager;


	/*
	 * Propertie(s)
	 */

	public GameObject LastSelectedSong {
		get { return _lastSelectedSong; }
		set { _lastSelectedSong = value; }
	}



	// Use this for initialization
	void Awake ()
	{
		_gameManager = GameManagerScript.Instance;

		_panelRectTransform = GetComponent<RectTransform> ();
		_panelYBasePosition = _panelRectTransform.anchoredPosition.y;

		// Refreshes rows left in the shared list by an earlier build, giving each toggle the game
		// manager before asking it to check its state.
		for (int i = 0; i < _gameManager.InterfaceManager.GeneratedSongUIFields.Count; i++) {
			_gameManager.InterfaceManager.GeneratedSongUIFields[i].LinkedToggleScript.GameManager = _gameManager;
			_gameManager.InterfaceManager.GeneratedSongUIFields [i].LinkedToggleScript.CheckIfIsPlaying ();
		}

	}

	public void LoadAllSongsPanel ()
	{
		if (_songPanelPrefab != null) {

			// Covers calls made before Awake has filled this field.
			if (_gameManager == null) {
				_gameManager = GameManagerScript.Instance;
			}

			//Clean Container childrens
			RectTransform[] panelChildrens = GetComponentsInChildren<RectTransform> ();

			if (panelChildrens.Length > 0) {
				for (int i = 0; i < panelChildrens.Length; i++) {
					// GetComponentsInChildren also returns this panel's own RectTransform and
					// deeper ones; the parent test keeps only direct children, so whole rows are
					// removed rather than their inner elements one by one.
					if (panelChildrens [i] != null && panelChildrens [i].parent == transform && panelChildrens [i].gameObject != null) {

						// Destroy cannot be used outside play mode, hence DestroyImmediate there;
						// in play mode Destroy waits until the end of the frame, so old rows still
						// exist during the rest of this call.
						if (_songPanelPrefab != panelChildrens [i].gameObject && !Application.isPlaying) {
							DestroyImmediate (panelChildrens [i].gameObject);
						} else if (_songPanelPrefab != panelChildrens [i].gameObject && Application.isPlaying) {
							Destroy (panelChildrens [i].gameObject);
						}
					}
				}
			}

			// A fresh list replaces the old one, so the list holds only rows from this build.
			_gameManager.InterfaceManager.GeneratedSongUIFields = new List<SongUIFieldScript> ();

			_gameManager.SoundManager.LoadSongEnableInfo ();

			//Assign one element

			_songPanelPrefab.name = "Song0_Panel";

			SongUIFieldScript songPanelFieldScript = _songPanelPrefab.GetComponent<SongUIFieldScript> ();
			songPanelFieldScript.GameManager = _gameManager;
			songPanelFieldScript.SongID = 0;
			songPanelFieldScript.ApplySongValue ();
			songPanelFieldScript.LinkedSongListPanel = this;

			_gameManager.InterfaceManager.GeneratedSongUIFields.Add (songPanelFieldScript);

			RectTransform songPanelTransform;

			// Starts at 1 because the template already stands for song 0; with 5 songs this makes
			// Song1_Panel to Song4_Panel.
			for (int i = 1; i < _gameManager.SoundManager.SongsPlaylist.SongsList.Count; i++) {

				GameObject panelSong = (GameObject)(Instantiate (_songPanelPrefab, _songPanelPrefab.transform.position, Quaternion.identity));


				songPanelTransform = panelSong.GetComponent<RectTransform> ();
				// SetParent keeps world scale by default, so the local scale is reset to 1
				// afterwards.
				songPanelTransform.SetParent (transform);
				songPanelTransform.localScale = new Vector3 (1f, 1f, 1f);

				songPanelFieldScript = panelSong.GetComponent<SongUIFieldScript> ();
				songPanelFieldScript.SongID = i;
				songPanelFieldScript.ApplySongValue ();

				// Clones get fixed local positions for their inner elements; the template keeps
				// whatever it has in the scene.
				songPanelFieldScript.ArtistText.rectTransform.localPosition = new Vector3 (-725f, 0f, 0f);
				songPanelFieldScript.SongText.rectTransform.localPosition = new Vector3 (-55f, 0f, 0f);
				songPanelFieldScript.PlayHint.rectTransform.localPosition = new Vector3 (551f, 0f, 0f);
				songPanelFieldScript.Separator.rectTransform.localPosition = new Vector3 (70f, -37f, 0f);
				songPanelFieldScript.SelectionHint.rectTransform.localPosition = new Vector3 (-815f, 0f, 0f);
				songPanelFieldScript.SelectionField.rectTransform.localPosition = new Vector3 (-26.6f, 0f, 0f);
				songPanelFieldScript.LinkedToggleScript.transform.localPosition = new Vector3 (700f, 0f, 0f);

				songPanelFieldScript.LinkedSongListPanel = this;

				panelSong.name = "Song" + i + "_Panel";

				panelSong.transform.eulerAngles = Vector3.zero;

				_gameManager.InterfaceManager.GeneratedSongUIFields.Add (songPanelFieldScript);
			}

			//Selectables

			Selectable currentSelectable;
			Navigation currentNav;
			// Down from a single row goes to the back button. Left and right always go to the back
			// button.
			for (int i = 0; i < _gameManager.InterfaceManager.GeneratedSongUIFields.Count; i++) {

				currentSelectable = _gameManager.InterfaceManager.GeneratedSongUIFields [i].GetComponent<Selectable> ();
				currentNav = new Navigation ();
				currentNav.mode = Navigation.Mode.Explicit;

				// The first row is tested before the last, so a single row takes this branch and
				// the Count check sends down to the back button.
				if (i == 0) {
					currentNav.selectOnUp = _playlistBackButton;
					currentNav.selectOnDown = _gameManager.InterfaceManager.GeneratedSongUIFields.Count > 1 ? _gameManager.InterfaceManager.GeneratedSongUIFields [i + 1].GetComponent<Selectable> () : _playlistBackButton;
					currentNav.selectOnLeft = _playlistBackButton;
					currentNav.selectOnRight = _playlistBackButton;
					currentSelectable.navigation = currentNav;
				} else if (i == _gameManager.InterfaceManager.GeneratedSongUIFields.Count - 1) {
					currentNav.selectOnUp = _gameManager.InterfaceManager.GeneratedSongUIFields [i - 1].GetComponent<Selectable> ();
					currentNav.selectOnLeft = _playlistBackButton;
					currentNav.selectOnRight = _playlistBackButton;
					currentNav.selectOnDown = _playlistBackButton;
					currentSelectable.navigation = currentNav;
				} else {
					currentNav.selectOnUp = _gameManager.InterfaceManager.GeneratedSongUIFields [i - 1].GetComponent<Selectable> ();
					currentNav.selectOnDown = _gameManager.InterfaceManager.GeneratedSongUIFields [i + 1].GetComponent<Selectable> ();
					currentNav.selectOnLeft = _playlistBackButton;
					currentNav.selectOnRight = _playlistBackButton;
					currentSelectable.navigation = currentNav;
				}
			}

			// The back button wraps the list: down goes to the first row and up to the last.
			currentNav = new Navigation ();
			currentNav.mode = Navigation.Mode.Explicit;
			currentNav.selectOnDown = _gameManager.InterfaceManager.GeneratedSongUIFields [0].GetComponent<Selectable> ();
			currentNav.selectOnUp = _gameManager.InterfaceManager.GeneratedSongUIFields [_gameManager.InterfaceManager.GeneratedSongUIFields.Count - 1].GetComponent<Selectable> ();

			_playlistBackButton.navigation = currentNav;


			GridLayoutGroup masterGroupGridLayout = gameObject.GetComponent<GridLayoutGroup> ();

			if (masterGroupGridLayout != null && !Application.isPlaying) {
				DestroyImmediate (masterGroupGridLayout);
			} else if (masterGroupGridLayout != null && Application.isPlaying) {
				// At once, as a second grid layout cannot be added while the old one waits for
				// the end of the frame.
				DestroyImmediate (masterGroupGridLayout);
			}
			masterGroupGridLayout = gameObject.AddComponent<GridLayoutGroup> ();
			// The 100-unit cell height is the same step the scroll methods use for one row.
			masterGroupGridLayout.cellSize = new Vector2 (1550f, 100f);
			masterGroupGridLayout.spacing = new Vector2 (0f, 0f);
			masterGroupGridLayout.startCorner = GridLayoutGroup.Corner.UpperLeft;
			masterGroupGridLayout.startAxis = GridLayoutGroup.Axis.Vertical;
			masterGroupGridLayout.childAlignment = TextAnchor.UpperCenter;

			ContentSizeFitter masterSizeFitter = gameObject.GetComponent<ContentSizeFitter> ();

			if (masterSizeFitter != null && !Application.isPlaying) {
				DestroyImmediate (masterSizeFitter);
			} else if (masterSizeFitter != null && Application.isPlaying) {
				Destroy (masterSizeFitter);
			}
			// Vertical preferred size makes the panel's height follow the number of rows.
			masterSizeFitter = gameObject.AddComponent<ContentSizeFitter> ();
			masterSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			masterSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			songPanelTransform = GetComponent<RectTransform> ();
			// Reset to the top together with _currentTopFieldID below.
			songPanelTransform.anchoredPosition = Vector3.zero;

			_currentTopFieldID = 0;

			for (int i = 0; i < _gameManager.InterfaceManager.GeneratedSongUIFields.Count; i++) {
				_gameManager.InterfaceManager.GeneratedSongUIFields [i].transform.localEulerAngles = Vector3.zero;
			}

		} else {
			// Without a template nothing is cleared or built.
			Debug.LogError ("No Song Field Prefab Assigned");
		}
	}

	/// <summary>
	/// Works as a toggle for the whole list: if even one row's toggle is on, StopPlayingSong and
	/// DisableAllSongs are called; only when all are off is SetSongEnableInfoParamsToDefault
	/// called.
	/// </summary>
	public void EnableOrDisableAllSongs ()
	{
		bool isHiding = false;

		//Check if any song is enabled

		for (int i = 0; i < _gameManager.InterfaceManager.GeneratedSongUIFields.Count; i++) {
			if (_gameManager.InterfaceManager.GeneratedSongUIFields [i].LinkedToggleScript.LinkedToggle.isOn) {
				isHiding = true;
				break;
			}
		}

		if (isHiding) {
			_gameManager.SoundManager.StopPlayingSong ();
			_gameManager.SoundManager.DisableAllSongs ();

			for (int i = 0; i < _gameManager.InterfaceManager.GeneratedSongUIFields.Count; i++) {
				// Each row toggle is refreshed after the sound manager call so its display matches
				// the new state.
				_gameManager.InterfaceManager.GeneratedSongUIFields [i].LinkedToggleScript.CheckIfIsPlaying ();
			}
		} else {
			_gameManager.SoundManager.SetSongEnableInfoParamsToDefault ();

			for (int i = 0; i < _gameManager.InterfaceManager.GeneratedSongUIFields.Count; i++) {
				_gameManager.InterfaceManager.GeneratedSongUIFields [i].LinkedToggleScript.CheckIfIsPlaying ();
			}

			// Starts a song only when none is playing, so a running track is not cut off.
			if (!_gameManager.SoundManager.BGMIsPlaying) {
				_gameManager.SoundManager.PlayRandomSong ();
			}
		}
	}

	public void EnableOrDisableCurrentSelection ()
	{
		// The tag test limits the toggle to song rows; any other selected object is ignored.
		if (LastSelectedSong != null && LastSelectedSong.tag == "NavigableUIPlaylistScrollElement") {
			LastSelectedSong.GetComponent<SongUIFieldScript> ().LinkedToggleScript.ToggleSong ();
		}
	}

	public void CheckSongEnableInfo ()
	{
		for (int i = 0; i < _gameManager.InterfaceManager.GeneratedSongUIFields.Count; i++) {
			_gameManager.InterfaceManager.GeneratedSongUIFields [i].LinkedToggleScript.CheckIfIsPlaying ();
		}
	}

	/// <summary>
	/// Treats the panel's raw anchored y as the top of a 500-unit window. With y at 300, ID 2 (200)
	/// lies above it, so the panel moves to 200 and the top becomes 2. ID 9 (900) lies past 800, so
	/// the panel moves to 400 and the top becomes 9 - 5 = 4. Rows inside the window cause no move.
	/// </summary>
	public void CheckIfFieldIsVIsible (int ID)
	{
		if (ID * 100f < _panelRectTransform.anchoredPosition.y) {
			// The move lands at the end of the frame, while _currentTopFieldID changes at once.
			StartCoroutine (ApplyNewAnchoredPosition (ID * 100f));
			_currentTopFieldID = ID;
		} else if (ID * 100f > _panelRectTransform.anchoredPosition.y + 500f) {
			StartCoroutine (ApplyNewAnchoredPosition (ID * 100f - 500f));
			_currentTopFieldID = ID - 5;
		}
	}

	public void MoveUpward ()
	{
		// Stops at the first row. Re-snapping to base plus top times 100 before the step discards
		// any partial drag, so with base 0 and top 3 the panel lands at 200 and top becomes 2.
		if (_currentTopFieldID - 1 >= 0) {
			//First go back to the current top id relative position in the list
			_panelRectTransform.anchoredPosition = new Vector2 (_panelRectTransform.anchoredPosition.x, _panelYBasePosition + _currentTopFieldID * 100f);

			//Then move it upward
			_panelRectTransform.anchoredPosition = new Vector2 (_panelRectTransform.anchoredPosition.x, _panelRectTransform.anchoredPosition.y - 100f);

			_currentTopFieldID--;
		}
	}

	public void MoveDownward ()
	{
		// With 10 rows this allows steps while top is at most 3, so the last step leaves top at 4.
		if (_currentTopFieldID + 5 < _gameManager.InterfaceManager.GeneratedSongUIFields.Count - 1) {
			//First go back to the current top id relative position in the list
			_panelRectTransform.anchoredPosition = new Vector2 (_panelRectTransform.anchoredPosition.x, _panelYBasePosition + _currentTopFieldID * 100f);

			//Then move it downward
			_panelRectTransform.anchoredPosition = new Vector2 (_panelRectTransform.anchoredPosition.x, _panelRectTransform.anchoredPosition.y + 100f);

			_currentTopFieldID++;
		}
	}

	public void CheckCurrentTop ()
	{
		// Rounds to the nearest row; an exact half goes down, so 2.5 gives 2 and 2.6 gives 3. A
		// drag past the first or the last row gives that row.
		float floatTopID = (_panelRectTransform.anchoredPosition.y - _panelYBasePosition) / 100f;
		float topPosCeil = Mathf.Ceil (floatTopID);
		float topPosFloor = Mathf.Floor (floatTopID);

		if (Mathf.Abs (topPosCeil - floatTopID) < Mathf.Abs (topPosFloor - floatTopID)) {
			_currentTopFieldID = (int)topPosCeil;
		} else {
			_currentTopFieldID = (int)topPosFloor;
		}
		// Clamped so a long drag still names an existing row; that row is selected at once, while
		// the snap waits for the end of the frame.
		_currentTopFieldID = Mathf.Clamp (_currentTopFieldID, 0, _gameManager.InterfaceManager.GeneratedSongUIFields.Count - 1);
		StartCoroutine (ApplyNewAnchoredPosition (_currentTopFieldID * 100f));
		_gameManager.InterfaceManager.SelectUIElement (_gameManager.InterfaceManager.GeneratedSongUIFields [_currentTopFieldID].gameObject);
	}

	public void GoToTheTop ()
	{
		// Neither GoTo method changes _currentTopFieldID, so a later MoveUpward or MoveDownward
		// snaps back to the row it last recorded.
		_panelRectTransform.anchoredPosition = new Vector2 (_panelRectTransform.anchoredPosition.x, _panelYBasePosition);
	}

	public void GoToTheBottom ()
	{
		// Offsets by the row count minus 7: with 10 rows the panel sits at base plus 300, and with
		// fewer than 7 rows the offset is negative.
		_panelRectTransform.anchoredPosition = new Vector2 (_panelRectTransform.anchoredPosition.x, _panelYBasePosition + (_gameManager.InterfaceManager.GeneratedSongUIFields.Count - 7) * 100f);
	}

	/// <summary>
	/// Waits for the end of the frame before writing y; x is read at that moment, and the coroutine
	/// stops if the panel's GameObject is disabled first.
	/// </summary>
	IEnumerator ApplyNewAnchoredPosition (float Position)
	{
		yield return new WaitForEndOfFrame ();
		_panelRectTransform.anchoredPosition = new Vector2 (_panelRectTransform.anchoredPosition.x, Position);
	}
}
