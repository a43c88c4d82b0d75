/*
 * Keeps a reusable pool of orb objects loaded from the "OTHER/OrbItem" resource, each parented
 * under this object, turned -45 degrees about z, and given the game manager and the controller
 * manager instance. InitializePool destroys any earlier orbs and builds a fresh inactive set.
 * DisplayOrb reuses the first inactive orb and copies position, type and colour from an
 * OctahedronPositionScript, growing the pool through InstantiateAndDisplayNewOrb when none is
 * free. Each shown orb records the WorkShopScript it was shown for, so HideOrbs deactivates only
 * that workshop's orbs. GameManager should be set before orbs are created, because each orb copies
 * it then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OrbPoolManagerScript : MonoBehaviour
{
    [SerializeField]
    private List<OctahedronItemScript> _orbItemList = null;
    public List<OctahedronItemScript> OrbItemList { get { return _orbItemList; } set { _orbItemList = value; } }

    private GameManagerScript _gameManager = null;
    public GameManagerScript GameManager { get { return _gameManager; } set { _gameManager = value; } }

    /// <summary>
    /// Records whether DisplayOrb found a free orb; it is reset at the start of every call.
    /// </summary>
    bool _isOk = false;

    public void InitializePool(int PoolSize)
    {
        if (_orbItemList != null)
        {
            for (int i = 0; i < _orbItemList.Count; i++)
            {
                if (_orbItemList[i] != null)
                {
                    // DestroyImmediate removes the old objects at once instead of at the end of
                    // the frame.
                    DestroyImmediate(_orbItemList[i].gameObject);
                }
            }
        }

        _orbItemList = new List<OctahedronItemScript>();

        GameObject orbItemTmp = Resources.Load<GameObject>("OTHER/OrbItem");

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject newOrbItem = Instantiate(orbItemTmp, Vector3.zero, Quaternion.identity) as GameObject;
            _orbItemList.Add(newOrbItem.GetComponent<OctahedronItemScript>());
            // Orbs start inactive, which is how DisplayOrb recognises them as free.
            newOrbItem.SetActive(false);
            _orbItemList[_orbItemList.Count - 1].transform.SetParent(transform);
            _orbItemList[_orbItemList.Count - 1].name = "OrbItem " + i;
            _orbItemList[_orbItemList.Count - 1].OrbTransform = _orbItemList[_orbItemList.Count - 1].transform;
            _orbItemList[_orbItemList.Count - 1].OrbTransform.localEulerAngles = new Vector3(0f, 0f, -45f);
            _orbItemList[_orbItemList.Count - 1].GameManager = _gameManager;
            _orbItemList[_orbItemList.Count - 1].XCM = Xbox360ControllerManagerScript.Instance;
        }
    }

    public void DisableSpecificOrb(int ID)
    {
        // Out-of-range IDs are ignored. The ID is the list index, so the pooled orb named "OrbItem
        // 3" has ID 3.
        if (ID >= 0 && ID < OrbItemList.Count)
            OrbItemList[ID].gameObject.SetActive(false);
    }

    public void DisplayOrb(OctahedronPositionScript OrbPosition, WorkShopScript WS)
    {
        _isOk = false;
        for (int i = 0; i < _orbItemList.Count; i++)
        {
            // Free means not active in the hierarchy, so the first inactive orb in list order is
            // chosen.
            if (!_orbItemList[i].gameObject.activeInHierarchy)
            {
                _orbItemList[i].OrbTransform.position = OrbPosition.OrbPositionTransform.position;
                _orbItemList[i].Type = OrbPosition.Type;
                _orbItemList[i].Colour = OrbPosition.Colour;
                _orbItemList[i].gameObject.SetActive(true);
                _orbItemList[i].CurrentWS = WS;
                _orbItemList[i].ChangeVisual();
                _isOk = true;
                break;
            }
        }

        if (!_isOk)
        {
            InstantiateAndDisplayNewOrb(OrbPosition, WS);
        }
    }

    public void HideOrbs(WorkShopScript WS)
    {
        for (int i = 0; i < _orbItemList.Count; i++)
        {
            if (_orbItemList[i].CurrentWS == WS)
            {
                _orbItemList[i].gameObject.SetActive(false);
            }
        }
    }


    public void InstantiateAndDisplayNewOrb(OctahedronPositionScript OrbPosition, WorkShopScript WS)
    {
        GameObject orbItemTmp = Resources.Load<GameObject>("OTHER/OrbItem");
        orbItemTmp = Instantiate(orbItemTmp, Vector3.zero, Quaternion.identity) as GameObject;
        orbItemTmp.SetActive(true);
        _orbItemList.Add(orbItemTmp.GetComponent<OctahedronItemScript>());
        _orbItemList[_orbItemList.Count - 1].OrbTransform = _orbItemList[_orbItemList.Count - 1].transform;
        _orbItemList[_orbItemList.Count - 1].OrbTransform.position = OrbPosition.OrbPositionTransform.position;
        _orbItemList[_orbItemList.Count - 1].Type = OrbPosition.Type;
        _orbItemList[_orbItemList.Count - 1].Colour = OrbPosition.Colour;
        // SetParent keeps the world position by default, so the orb stays at OrbPosition after
        // reparenting.
        _orbItemList[_orbItemList.Count - 1].OrbTransform.SetParent(transform);
        _orbItemList[_orbItemList.Count - 1].OrbTransform.localEulerAngles = new Vector3(0f, 0f, -45f);
        _orbItemList[_orbItemList.Count - 1].CurrentWS = WS;
        _orbItemList[_orbItemList.Count - 1].GameManager = _gameManager;
        _orbItemList[_orbItemList.Count - 1].XCM = Xbox360ControllerManagerScript.Instance;
        // The name uses the new index, so with 8 orbs already pooled this one becomes "OrbItem
        // 8[Runtime]".
        _orbItemList[_orbItemList.Count - 1].name = "OrbItem " + (_orbItemList.Count - 1) + "[Runtime]";

        _orbItemList[_orbItemList.Count - 1].ChangeVisual();
    }
}
