/*
 * Adds movement and vision to owned units. `moves` counts moves already spent, MovesLeft compares
 * that against stats.movesPerTurn, and OnMovesChange runs on every change. UpdateMoveablePos
 * precomputes the reachable free standable tiles through the pathfinder, and CanMoveTo checks
 * requested positions against that list. Starting a move charges moves, clears highlights and
 * reveals clouds. Stopping a move recomputes reachable tiles for all local units, because the
 * occupied tiles changed. OpenClouds clears fog within a circular view range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class LocalUnit : Unit
{
    [HideInInspector] int _moves = 0;
    public Transform UI;
    /// <summary>
    /// Setting this always triggers OnMovesChange, including the reset when spawning without moves.
    /// </summary>
    public int moves { 
        get { return _moves; } 
        set
        {
            _moves = value;
            OnMovesChange();
        } 
    }

    public Sprite icon; //used in ActionButtons

    public UnitStats stats;
    bool isMoving;

    List<Vector2Int> moveablePos;

    private void Start()
    {
        // targetPos starts at the current position, because OpenClouds and UpdateMoveablePos both
        // read it as the unit's cell.
        targetPos = transform.position;

        moveablePos = new List<Vector2Int>();
        UpdateMoveablePos();
        OpenClouds();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameManager.instance.map.DeleteHighlights();
        // The unit also leaves its owner's interactable list, so GetAllInteractables stops
        // returning it.
        player.RemoveInteractable(this);
    }

    public override void StartTurn()
    {
        if (player.controller != null && player.controller.focus == this)
        {
            GameManager.instance.map.SpawnHighlights(this);
        }
    }


    public void Despawn()
    {
        // The server is told before the object is destroyed.
        ClientSend.DespawnUnit(this);
        Destroy(gameObject);
    }

    protected override void StartMoving()
    {
        base.StartMoving();

        // Cost is the straight-line distance rounded up. A diagonal step from (0,0) to (1,1) is
        // about 1.41, so it costs 2 moves.
        float distance = Vector2Int.Distance(GameManager.instance.ToVector2Int(targetPos), GameManager.instance.ToVector2Int(transform.position));
        moves += Mathf.CeilToInt(distance);

        GameManager.instance.map.DeleteHighlights();
        moveablePos.Clear();
        OpenClouds();
    }
    protected override void StopMoving()
    { 
        base.StopMoving();
        // Every local unit is refreshed, because this unit's new cell may now block or free a tile
        // that other units could reach.
        foreach (LocalUnit unit in GameManager.instance.GetAllInteractables<LocalUnit>())
        {
            unit.UpdateMoveablePos();
        }
        GameManager.instance.map.SpawnHighlights(this);
    }

    public virtual void OnMovesChange()
    {

    }

    public void SetColor(Color color)
    {
        GetComponentInChildren<Renderer>().materials[1].color = color;
    }

    public override void OnFocus()
    {
        base.OnFocus();
        if (MovesLeft(1))
        {
            GameManager.instance.map.SpawnHighlights(this);
        }
    }
    
    public override void OnUnfocus()
    {
        base.OnUnfocus();
        GameManager.instance.map.DeleteHighlights();
    }
    protected bool MovesLeft(float requiredMoves)
    {
        // Example: with movesPerTurn 3 and moves 1, MovesLeft(2) is true and MovesLeft(3) is
        // false.
        return stats.movesPerTurn - moves >= requiredMoves;
    }

    private void OpenClouds()
    {
        int viewDist = stats.viewDistance;

        Vector2Int unitPos = GameManager.instance.ToVector2Int(targetPos);
        // Scans a square of side 2 * viewDist + 1, clipped to the map bounds, then opens only the
        // fogged cells inside the circle of radius viewDist.
        for (int i = -viewDist; i <= viewDist; i++)
        {
            for (int j = -viewDist; j <= viewDist; j++)
            {
                Vector2Int cloudPos = unitPos + new Vector2Int(i, j);
                if (cloudPos.x >= 0 && cloudPos.x <= GameManager.instance.map.size.x - 1 && cloudPos.y >= 0 && cloudPos.y <= GameManager.instance.map.size.y - 1)
                {
                    if (player.controller.clouds[cloudPos.x, cloudPos.y].gameObject.activeSelf)
                    {
                        float dist = Mathf.Sqrt(Mathf.Pow(cloudPos.x - unitPos.x, 2) + Mathf.Pow(cloudPos.y - unitPos.y, 2));
                        // With viewDist 2, the cell (2, 0) away is at distance 2 and opens, while
                        // (2, 1) is at about 2.24 and stays fogged.
                        if (dist <= viewDist)
                        {
                            player.controller.clouds[cloudPos.x, cloudPos.y].Open();
                        }
                    }
                }
            }
        }

        List<NetworkUnit> networkUnits = GameManager.instance.GetAllInteractables<NetworkUnit>();

        // Network units re-check their visibility, since the revealed area has just changed.
        foreach (NetworkUnit unit in networkUnits)
            unit.UpdateVisibility();
    }

    public void UpdateMoveablePos()
    {
        // The search box has a radius of stats.fpt around the unit. The pathfinder cost still
        // decides whether a cell fits the remaining moves.
        int maxMoves = stats.fpt;
        moveablePos.Clear();

        MapController map = GameManager.instance.map;
        List<LocalUnit> units = GameManager.instance.GetAllInteractables<LocalUnit>();

        for (int x = -maxMoves; x <= maxMoves; x++)
        {
            for (int y = -maxMoves; y <= maxMoves; y++)
            {
                if (x == 0 && y == 0) continue;
                int targetX = (int)(transform.localPosition.x + x);
                int targetY = (int)(transform.localPosition.z + y);

                if (targetX >= 0 && targetX < map.size.x && targetY >= 0 && targetY < map.size.y)
                {
                    TileHandler handler = map.tiles[targetX, targetY];

                    if (handler != null && map.TileStandable(new Vector2Int(targetX, targetY)))
                    {
                        Vector2Int availableTilePos = GameManager.instance.ToVector2Int(targetPos);
                        Vector2Int queryTilePos = new Vector2Int(targetX, targetY);
                        bool tileIsOccupied = false;
                        // Cells held by any local unit, of any owner, are skipped before the
                        // costlier path search.
                        foreach (LocalUnit unit in units)
                        {
                            Vector2Int unitPos = GameManager.instance.ToVector2Int(unit.transform.position);
                            if (unitPos == queryTilePos)
                            {
                                tileIsOccupied = true;
                                break;
                            }
                        }

                        if (tileIsOccupied)
                            continue;

                        Stack<Vector2Int> path = GameManager.instance.pathfinder.FindPath(availableTilePos, queryTilePos);
                        // A null path means the cell is unreachable. Otherwise it is kept only if
                        // the path's total cost fits within the remaining moves.
                        if (path != null)
                            if (MovesLeft(GameManager.instance.pathfinder.totalCost(path)))
                                moveablePos.Add(new Vector2Int(targetX, targetY));
                    }
                }
            }
        }
    }

    public bool CanMoveTo(Vector3 pos)
    {
        // Needs at least one move left and an exact match of world x/z against a precomputed cell.
        if (MovesLeft(1))
            for (int i = 0; i < moveablePos.Count; i++)
            {
                if (pos.x == moveablePos[i].x && pos.z == moveablePos[i].y)
                    return true;
            }
        return false;
    }
    public List<Vector2Int> GetMoveablePos()
    {
        return moveablePos;
    }

    public abstract void OnAction(Button button);
}
