/*
 * Asset type for a map tile, made through the Custom/Tile menu. Apart from the modifications
 * array, every field is hidden from the default inspector yet still serialized with the asset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "Tile", menuName = "Custom/Tile")]
public class Tile : ScriptableObject
{
    [HideInInspector] public GameObject tilePrefab;
    [HideInInspector] public bool standable;
    [HideInInspector] public int prop;

    [HideInInspector] public string requiredTechnology;
    [HideInInspector] public Sprite recourceIcon;
    [Space]
    public Tile[] modifications;

    [HideInInspector] public Biom biom;
    [HideInInspector] public int id;
    /// <summary>
    /// Field defaults apply only to newly created assets; existing assets keep their saved values.
    /// </summary>
    [HideInInspector] public bool randomRotation = true;
    [HideInInspector] public bool IsRecource = false;
    [HideInInspector] public bool advanced = false;
    [HideInInspector] public bool inMapGeneration = true;
    [HideInInspector] public int productionCost = 1;
    [HideInInspector] public int productionCoinsPerTurn = 0;
    [HideInInspector] public float countPerHoundred = 0;
    [HideInInspector] public int distance = 0;
}
