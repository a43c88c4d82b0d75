/*
 * Makes sure six key-binding string arrays exist in PlayerPrefsX when the object wakes. For each
 * key, a missing array or one with fewer than seven entries is replaced by a seven-entry default,
 * and the result is always written back.
 */
using UnityEngine;

public class SavedDataLoadAndInitilizationScript : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
		CheckData();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void CheckData()
	{
		string[]  _savedInfo;

		_savedInfo = PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayerSolo");

		// Seven is the entry count every default carries; a longer stored array is kept as it is.
		if (_savedInfo == null || _savedInfo.Length < 7)
		{
			_savedInfo = new string[7] {"Z", "S", "Q", "D", "G", "J", "K"} ;
		}

		// Written back even when unchanged, so the key exists after the first launch.
		PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayerSolo", _savedInfo);

		_savedInfo = PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayer1");

		if (_savedInfo == null || _savedInfo.Length < 7)
		{
			// Only the Player1 keyboard binding defaults to arrow key names; the other five share
			// the same letter set.
			_savedInfo = new string[7] {"Up", "Down", "Left", "Right", "G", "J", "K"} ;
		}

		PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayer1", _savedInfo);
		
		_savedInfo = PlayerPrefsX.GetStringArray("KeyBindingKeyboardPlayer2");

		if (_savedInfo == null || _savedInfo.Length < 7)
		{
			_savedInfo = new string[7] {"Z", "S", "Q", "D", "G", "J", "K"};
		}
		
		PlayerPrefsX.SetStringArray("KeyBindingKeyboardPlayer2", _savedInfo);
		
		_savedInfo = PlayerPrefsX.GetStringArray("KeyBindingGamePadPlayerSolo");
		
		if (_savedInfo == null || _savedInfo.Length < 7)
		{
			_savedInfo = new string[7] {"Z", "S", "Q", "D", "G", "J", "K"} ;
		}
		
		PlayerPrefsX.SetStringArray("KeyBindingGamePadPlayerSolo", _savedInfo);
		
		_savedInfo = PlayerPrefsX.GetStringArray("KeyBindingGamePadPlayer1");
		
		if (_savedInfo == null || _savedInfo.Length < 7)
		{
			_savedInfo = new string[7] {"Z", "S", "Q", "D", "G", "J", "K"} ;
		}
		
		PlayerPrefsX.SetStringArray("KeyBindingGamePadPlayer1", _savedInfo);
		
		_savedInfo = PlayerPrefsX.GetStringArray("KeyBindingGamePadPlayer2");
		
		if (_savedInfo == null || _savedInfo.Length < 7)
		{
			_savedInfo = new string[7] {"Z", "S", "Q", "D", "G", "J", "K"};
		}
		
		PlayerPrefsX.SetStringArray("KeyBindingGamePadPlayer2", _savedInfo);
	}
}
