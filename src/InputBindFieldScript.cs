using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A binding field of the options screen. It shows the key saved in its slot, and its button
/// opens the waiting screen that captures a new one.
/// </summary>
public class InputBindFieldScript : MonoBehaviour
{
    #region Attributes
    // Which player, device and slot this field binds.
    [SerializeField]
    private KeyBindingManagerScript.Input_Key _key;

    // Read and written by InterfaceManagerScript.DisplayWaitForInput.
    public Text _linkedText;

    private GameManagerScript _gameManager;
    #endregion

    #region Properties
    public KeyBindingManagerScript.Input_Key Key
    {
        get { return _key; }
        set { _key = value; }
    }
    #endregion

    #region Basic
    void Awake()
    {
        _gameManager = GameManagerScript.Instance;

        Button linkedButton = GetComponent<Button>();

        if (linkedButton != null)
            linkedButton.onClick.AddListener(LaunchWaitForInput);
    }

    /// <summary>
    /// Joins the interface manager's list in Start: its Awake makes that list anew.
    /// </summary>
    void Start()
    {
        _gameManager.InterfaceManager.InputBindFields.Add(this);
        LoadLinkedBindKey();
    }

    void OnDestroy()
    {
        if (_gameManager != null && _gameManager.InterfaceManager != null && _gameManager.InterfaceManager.InputBindFields != null)
            _gameManager.InterfaceManager.InputBindFields.Remove(this);
    }
    #endregion

    #region Binding
    /// <summary>
    /// Shows the key saved in this field's slot.
    /// </summary>
    public void LoadLinkedBindKey()
    {
        _linkedText.text = _gameManager.KeyBindingManager.GetBindKey(_key);
    }

    public void LaunchWaitForInput()
    {
        _gameManager.InterfaceManager.DisplayWaitForInput(this);
    }
    #endregion
}
