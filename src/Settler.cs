/*
 * Lets a unit found a village. OnMovesChange shows the settle button only when a move is left and
 * the unit's target position is at least minDistanceToVillage from every village. OnAction reacts
 * to the button named Settle. On a resource tile it first asks the player to confirm that the
 * resource will be removed, and otherwise it settles directly. Settle takes the Village asset of
 * the Biom under the unit, tells the server, spawns the village locally and focuses it, then
 * despawns the settler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Settler : LocalUnit
{

    public readonly int minDistanceToVillage = 3;
    public GameObject SettleBtn;

    public override void OnMovesChange()
    {

        if (SettleBtn == null) return;

        if (MovesLeft(1))
        {
            SettleBtn.SetActive(true);

            var villages = GameManager.instance.GetAllInteractables<VillageController>();

            foreach (var village in villages)
            {
                // This is the Euclidean distance on grid coordinates. With the minimum of 3, a
                // village at offset (2,2) gives about 2.83 and hides the button, while offset
                // (3,0) gives exactly 3 and keeps it shown.
                if (Vector2Int.Distance(GameManager.instance.ToVector2Int(targetPos), GameManager.instance.ToVector2Int(village.transform.position)) < minDistanceToVillage)
                {
                    SettleBtn.SetActive(false);
                    break;
                }
            }
        }
        else
            SettleBtn.SetActive(false);

    }

    public void Settle()
    {
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        Biom biom = GameManager.instance.map.getBiom(pos);
        Village v = biom.village;

        if (v != null)
        {
            // The server is told first, then the village is spawned locally, to be focused once it
            // has started, and the settler is removed.
            ClientSend.SpawnVillage(GameManager.instance.ToVector2Int(transform.position));
            GameManager.instance.player.SetFocus(GameManager.instance.map.SpawnVillage(player, v, pos), 0.05f);
            Despawn();

        }
        else
        {
            // When the Biom has no Village, nothing is spawned or sent, and the settler stays on
            // the map.
            Debug.LogWarning("Village for the biom: " + biom.name + " not assigned"); 
        }
    }



    public override void OnAction(Button button)
    {
        if (MovesLeft(1))
        {
            // Only a button whose GameObject is named exactly Settle does anything, and only while
            // a move is left.
            if (button.gameObject.name.Equals("Settle"))
            {
                Tile tile = GameManager.instance.map.GetTileHandler(GameManager.instance.ToVector2Int(transform.position)).tileInfo;
                if(tile.IsRecource)
                {
                    player.controller.OpenPermissionMenu("This action will remove " + tile.name + " from this tile", () => Settle());
                }
                else
                {
                    Settle();
                }
            }

        }
        
    }
}
