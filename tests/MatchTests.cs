/*
 * Plays a two-player match on Play.FixedMap, with bob as player 1 and the game as player 2, whose
 * settler starts at (5, 3) between the mountain at (4, 3) and the forest at (6, 3). Each test
 * drives the game with mouse, key and click commands or direct calls. It then checks the game
 * objects and the packets relayed to bob, whose fields lead with the sender id 2, while bob's own
 * packets go out without an id.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Grid coordinates (x, y) map onto a tile; unit positions use them as (x, 0, y).
    /// </summary>
    static PlayerController Player => GameManager.instance.player;
    static TileHandler Tile(int x, int y) => GameManager.instance.map.GetTileHandler(new Vector2Int(x, y));

    [Fact]
    public void FocusedUnitMovesToAFramedTileOnly()
    {
        using var play = new Play();
        Peer bob = play.Match();
        Settler settler = Play.Local<Settler>();
        play.Do("mouse 5 3");
        Assert.Same(settler, Player.focus);
        // Two moves reach the eight neighbours but the mountain, and two straight steps; (3, 3) lies beyond it.
        Assert.Equal(10, Play.Count("TileFrame(Clone)"));
        Pathfinder paths = GameManager.instance.pathfinder;
        // Reaching (3, 3) takes two diagonal steps round the mountain, through (4, 2) or (4, 4).
        Assert.Equal(2.82f, paths.totalCost(paths.FindPath(new Vector2Int(5, 3), new Vector2Int(3, 3))), 2);
        Assert.Null(paths.FindPath(new Vector2Int(5, 3), new Vector2Int(4, 3)));
        play.Do("mouse 4 3");
        // A tile the settler can't reach takes the focus itself instead of becoming a move target.
        Assert.Same(Tile(4, 3), Player.focus);
        play.MoveOntoForest();
        Assert.Equal(new Vector3(6, 0, 3), settler.transform.position);
        Assert.Equal(1, settler.moves);
        Assert.Equal(4, Play.Count("TileFrame(Clone)"));
        // Bob gets the game's id 2, the moved unit's key and the target tile (6, 3).
        Assert.Equal(new[] { 2, settler._key, 6, 3 }, Play.Ints(bob.Next(ServerPackets.unitMovement), 4));
    }

    [Fact]
    public void FogOpensAroundOwnUnitsAndHidesOthersUnits()
    {
        using var play = new Play();
        Peer bob = play.Match();
        // Only the tiles around the settler at (5, 3) lose their cloud; the clouds array is
        // indexed [x, y].
        Assert.Equal(13, Player.clouds.Cast<Cloud>().Count(c => !c.gameObject.activeSelf));
        Assert.False(Player.clouds[7, 3].gameObject.activeSelf);
        // Bob's only unit, spawned at (2, 3), lies under the fog, so its model starts hidden.
        NetworkUnit other = (NetworkUnit)GameManager.instance.players[1].Interactables[0];
        Assert.False(other.model.activeSelf);
        // Unit key 1 moves to x 4, y 2, inside the opened area, so its model shows once the move
        // is applied.
        bob.Send(ClientPackets.unitMovement, w => { w.Write(1); w.Write(4); w.Write(2); });
        Play.Until(() => other.model.activeSelf);
        Assert.Equal(new Vector3(4, 0, 2), other.transform.position);
        // The other player's despawned unit and switched tile follow here too.
        bob.Send(ClientPackets.despawnUnit, w => w.Write(1));
        // Fields are x 2 and y 1, then two values; the last, 3, is the value the fixed map gives
        // the mountain.
        bob.Send(ClientPackets.switchTile, w => { w.Write(2); w.Write(1); w.Write(0); w.Write(3); });
        Play.Until(() => other == null && Tile(2, 1).tileInfo.name == "Mountain");
    }

    [Fact]
    public void SettlerAsksOnAResourceThenFoundsAVillage()
    {
        using var play = new Play();
        Peer bob = play.Match();
        Settler settler = Play.Local<Settler>();
        play.MoveOntoForest();
        play.Do("click Settle");
        // The forest is a resource, so settling on it asks first; answering No founds no village.
        Assert.Equal("This action will remove Forest from this tile", Play.Text("PermissionText"));
        play.Do("click NoBtn");
        Assert.Null(Play.Local<VillageController>());
        play.Do("click Settle", "click YesBtn");
        Play.Frames(5);
        Assert.Same(Play.Local<VillageController>(), Player.focus);
        // The settler object is destroyed, yet its _key field can still be read below for the
        // despawn packet.
        Assert.True(settler == null);
        Assert.Equal("Village Ground", Tile(6, 3).tileInfo.name);
        Assert.Equal(new[] { 2, 6, 3 }, Play.Ints(bob.Next(ServerPackets.spawnVillage), 3));
        Assert.Equal(new[] { 2, settler._key }, Play.Ints(bob.Next(ServerPackets.despawnUnit), 2));
    }

    [Fact]
    public void SettleButtonKeepsThreeTilesFromVillagesThatOwnTheirSquare()
    {
        using var play = new Play();
        Peer bob = play.Match();
        Settler settler = Play.Local<Settler>();
        // A village in the corner (0, 5) has its 3 by 3 square cut by the map edge to x 0 to 1, y
        // 4 to 5, four tiles, and its borders are those tiles but the centre.
        bob.Send(ClientPackets.spawnVillage, w => { w.Write(0); w.Write(5); });
        Play.Until(() => GameManager.instance.GetAllInteractables<VillageController>().Count == 1);
        Play.Frames(3);
        Assert.Equal(4, GameManager.instance.GetAllInteractables<VillageController>()[0].tiles.Count);
        Assert.Equal(3, Play.Count("Border(Clone)"));
        // The Settle button is checked after moves is assigned; it still shows at zero moves, as
        // (0, 5) lies five columns away.
        settler.moves = 0;
        Assert.True(settler.SettleBtn.activeSelf);
        // A second village at (3, 2) is two columns from the settler, within three tiles, so the
        // button hides.
        bob.Send(ClientPackets.spawnVillage, w => { w.Write(3); w.Write(2); });
        Play.Until(() => GameManager.instance.GetAllInteractables<VillageController>().Count == 2);
        settler.moves = 0;
        Assert.False(settler.SettleBtn.activeSelf);
    }

    [Fact]
    public void VillageLabelsItsCoinsAndEarnsEachTurn()
    {
        using var play = new Play();
        Peer bob = play.Match();
        VillageController village = play.Settle();
        // Settling at (5, 3) claims x 4 to 6, y 2 to 4: six grass tiles, the mountain and the
        // forest around the centre, with a border on each of those eight.
        Assert.Equal(9, village.tiles.Count);
        Assert.Equal(8, Play.Count("Border(Clone)"));
        Assert.Equal(new[] { "1 Citizen", "1 Production Coin", "1 Coin per Turn" }, village.General.Cast<Transform>().Select(t => t.GetComponent<TMPro.TMP_Text>().text));
        // The settled settler is gone from the turn: nothing is framed when the new turn starts unfocused.
        play.Do("key Mouse1");
        play.NextTurn(bob);
        Assert.Equal(0, Play.Count("TileFrame(Clone)"));
        // Income 1, then a coin from each of the six grass tiles and the forest; the mountain gives none.
        Assert.Equal(9, village.productionCoins);
        Assert.Equal("9 Production Coins", village.General.GetChild(1).GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(7, Play.Count("Coin(Clone)"));
    }

    [Fact]
    public void BuildMenuOffersResearchedAffordableUnitsAndBuysThem()
    {
        using var play = new Play();
        Peer bob = play.Match();
        VillageController village = play.Settle();
        play.Do("click BuildBtn");
        Assert.Equal(1, Play.Count("UnitMenuItem(Clone)"));
        play.Do("click Settler");
        // With one coin the settler item can't be bought, so the click is refused and logged.
        Assert.Contains("Settler is not interactable", play.output.ToString());
        village.AddCoins(6);
        play.Do("wait 0", "click Settler");
        // Seven coins less the settler's price of 3 leave 4; the second purchase below leaves 1.
        Assert.Equal(4, village.productionCoins);
        // The game's id 2 and the settler's type id 0, which is its index in unitPrefabs.
        Assert.Equal(new[] { 2, 0 }, Play.Ints(bob.Next(ServerPackets.spawnUnit), 2));
        Play.Until(() => Play.Local<Settler>() != null);
        village.BuyUnit(GameManager.instance.unitPrefabs[0]);
        Play.Until(() => Player.manager.Interactables.OfType<Settler>().Count() == 2);
        Play.Frames(5);
        // The other unit's reachable tiles lose the tile that this one moves onto.
        play.Do("mouse 5 4");
        Play.Frames(20);
        Settler other = Player.manager.Interactables.OfType<Settler>().First(s => s.transform.position != new Vector3(5, 0, 4));
        Assert.Equal(1, village.productionCoins);
        Assert.DoesNotContain(new Vector2Int(5, 4), other.GetMoveablePos());
        Assert.Contains(new Vector2Int(6, 4), other.GetMoveablePos());
    }

    [Fact]
    public void ResearchNodesOpenInOrderAndWhenAffordable()
    {
        using var play = new Play();
        play.Match();
        VillageController village = play.Settle();
        play.Do("click ResearchBtn", "key Cancel");
        Assert.False(GameManager.instance.GlobalUI.pauseMenu.activeSelf);
        Button agriculture = GameObject.Find("Agriculture").GetComponent<Button>();
        Button wood = GameObject.Find("Woodcutting").GetComponent<Button>();
        Button bronze = GameObject.Find("Bronze Working").GetComponent<Button>();
        Assert.False(wood.interactable);
        // Five coins now, enough for Woodcutting; Bronze Working still waits on it.
        village.AddCoins(4);
        Assert.Equal((false, true, false), (agriculture.interactable, wood.interactable, bronze.interactable));
        play.Do("click Woodcutting", "click YesBtn");
        Assert.True(Player.IsResearched(Technology.ByName("Woodcutting")));
        Assert.Equal(3, village.productionCoins);
        Assert.True(bronze.interactable);
    }

    [Fact]
    public void ResearchedAffordableResourceTileIsImproved()
    {
        using var play = new Play();
        Peer bob = play.Match();
        VillageController village = play.Settle();
        play.NextTurn(bob);
        Assert.True(Tile(6, 3).InfoSign == null);
        Player.Research(Technology.ByName("Woodcutting"), village);
        Assert.True(Tile(6, 3).InfoSign != null);
        // Researching Woodcutting took 2 of the 9 coins, and the improvement takes 2 more, leaving
        // 5.
        play.Do("mouse 6 3", "click ModificationBtn(Clone)", "click YesBtn");
        Assert.Equal(5, village.productionCoins);
        // Fields are x 6, y 3 and two values; the tile only becomes a Lumberjack after the frames
        // below.
        Assert.Equal(new[] { 6, 3, 0, 2 }, Play.Ints(bob.Next(ServerPackets.switchTile), 4));
        Play.Frames(60);
        Assert.Equal("Lumberjack", Tile(6, 3).tileInfo.name);
        // The warrior wants Bronze Working and a Lumberjack on the village's tiles.
        Player.Research(Technology.ByName("Bronze Working"), village);
        play.Do("mouse 5 3", "click BuildBtn");
        Assert.Equal(2, Play.Count("UnitMenuItem(Clone)"));
        play.NextTurn(bob);
        // The 2 is what Bronze Working leaves of the 5 coins; the turn adds income 1, a coin from
        // each of the six grass tiles and 3 from the Lumberjack.
        Assert.Equal(2 + 1 + 6 + 3, village.productionCoins);
    }

    [Fact]
    public void EndTurnTogglesReadyAndAllReadyStartsTheNextTurn()
    {
        using var play = new Play();
        Peer bob = play.Match();
        Settler settler = Play.Local<Settler>();
        play.MoveOntoForest();
        Image button = GameObject.Find("EndTurnBtn").GetComponent<Image>();
        play.Do("click EndTurnBtn");
        // The first click marks the player ready, the second takes it back, and bob gets a packet
        // for each.
        Assert.Equal(ServerLobbyManager.instance.ReadyColor, button.color);
        play.Do("click EndTurnBtn");
        Assert.Equal(ServerLobbyManager.instance.UnreadyColor, button.color);
        // Skip(4) passes over the player id to reach the ready flag.
        Assert.True(bob.Next(ServerPackets.playerReadyState).Skip(4).ReadBoolean());
        Assert.False(bob.Next(ServerPackets.playerReadyState).Skip(4).ReadBoolean());
        play.NextTurn(bob);
        Assert.Equal("Turn 2", Play.Text("TurnInfo"));
        Assert.Equal(0, settler.moves);
        // The new turn clears bob's ready flag and resets the button colour.
        Assert.False(GameManager.instance.players[1].ready);
        Assert.Equal(ServerLobbyManager.instance.UnreadyColor, button.color);
    }

    [Fact]
    public void CancelTogglesPauseAndRightClickClearsFocus()
    {
        using var play = new Play();
        play.Match();
        GameObject pause = GameManager.instance.GlobalUI.pauseMenu;
        play.Do("key Cancel");
        Assert.True(pause.activeSelf);
        Assert.Equal("Pause", Play.Text("PauseTitle"));
        play.Do("click ContinueBtn");
        Assert.False(pause.activeSelf);
        play.Do("key Cancel", "click SettingsBtn");
        Assert.Equal("Settings", SceneManager.GetSceneAt(1).name);
        play.Do("click BackBtn", "key Mouse1");
        Assert.Null(Player.focus);
        play.Do("click ExitBtn");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void TweensMoveButtonsTilesUnitsCoinsAndSigns()
    {
        using var play = new Play();
        play.Match();
        Settler settler = Play.Local<Settler>();
        Transform endTurn = GameObject.Find("EndTurnBtn").transform;
        play.Do("click EndTurnBtn");
        // Clicking starts a tween that shrinks the button, back to full size within twenty frames.
        Assert.True(endTurn.localScale.x < 1);
        play.Do("mouse 2 1");
        Assert.True(Tile(2, 1).transform.position.y > 0);
        play.Do("mouse 5 3", "mouse 5 4");
        // Mid-move the settler is lifted above the ground; it lands on (5, 0, 4) with its model
        // turned to 90 degrees.
        Assert.True(settler.transform.position.y > 0);
        Play.Frames(20);
        Assert.Equal(1, endTurn.localScale.x, 3);
        Assert.Equal(new Vector3(5, 0, 4), settler.transform.position);
        Assert.Equal(90, settler.transform.GetChild(0).eulerAngles.y, 1);

        CoinHandler coin = Object.Instantiate(GameManager.instance.CoinPrefab).GetComponent<CoinHandler>();
        // The coin travels from the origin towards x 3 and is gone forty frames later.
        coin.targetPos = new Vector3(3, 0, 0);
        coin.StartMoving();
        Transform sign = Object.Instantiate(GameManager.instance.InfoSign).transform.GetChild(0);
        Play.Frames(10);
        Assert.InRange(coin.transform.position.x, 0.1f, 2.9f);
        Assert.NotEqual(0, coin.transform.GetChild(0).eulerAngles.x);
        Assert.NotEqual(-0.1f, sign.localPosition.y);
        Assert.NotEqual(0, sign.eulerAngles.y);
        Play.Frames(30);
        Assert.True(coin == null);
    }
}

static class ReaderExtensions
{
    /// <summary>
    /// Returns the same reader so a read can follow in one expression; at the end of the stream
    /// ReadBytes returns fewer bytes instead of failing.
    /// </summary>
    public static System.IO.BinaryReader Skip(this System.IO.BinaryReader reader, int bytes)
    {
        reader.ReadBytes(bytes);
        return reader;
    }
}
