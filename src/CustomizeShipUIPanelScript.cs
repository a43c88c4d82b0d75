/*
 * Serializable MonoBehaviour that only declares a private GameManagerScript field.
 */
using UnityEngine;

[System.Serializable]
public class CustomizeShipUIPanelScript : MonoBehaviour 
{
    //ATTRIBUTS
    private GameManagerScript _gameManager;
}
