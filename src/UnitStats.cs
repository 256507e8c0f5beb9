/*
 * Asset type holding a unit's attack, defense, cost, moves and view distance, plus the technology
 * names and Tile buildings it requires.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "UnitStats", menuName = "Custom/UnitStats")]
public class UnitStats : ScriptableObject
{
    public List<string> requiredTechnologies;
    public List<Tile> requiredBuildings;
    [Space]
    public int fpt;
    public float defense;
    public float attack;
    [SerializeField] public int typeId;
    public int cost = 1;
    public int movesPerTurn = 1;
    public int viewDistance = 2;
}
