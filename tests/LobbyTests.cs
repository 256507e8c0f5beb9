/*
 * Drives the lobby through Play, where a raw Peer named bob and the in-process game joining as
 * alice connect to the same local server. The tests check the lobby list, the relayed colour and
 * ready packets, and the hand-over into the match. Join order decides the ids: Play.Lobby connects
 * bob first, so the game is player 2. The last test joins the game first, so it is player 1 and
 * its map is the one sent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Read afresh on each use; it stays null until the lobby scene has started, which is why the
    /// last test checks it first.
    /// </summary>
    static ServerLobbyManager Lobby => ServerLobbyManager.instance;

    [Fact]
    public void JoiningListsEveryPlayerAndALeaverDisappears()
    {
        using var play = new Play();
        Peer bob = play.Lobby();
        Assert.Equal(2, Client.instance.myId);
        Assert.Equal("bob", Lobby.players[1].Username);
        Assert.Equal("Multiplayer Lobby", Play.Text("Title"));
        bob.Dispose();
        Play.Until(() => Lobby.players.Count == 1);
        // One more frame lets the leaver's list entry be destroyed before the active clones are
        // counted.
        Play.Frames(1);
        Assert.Equal(1, Play.Count("PlayerLobbyItem(Clone)"));
    }

    [Fact]
    public void ColourAndReadyReachTheOtherPlayer()
    {
        using var play = new Play();
        Peer bob = play.Lobby();
        play.Do("click NewColorBtn", "click ReadyButton");
        var colour = bob.Next(ServerPackets.playerNewColor);
        Assert.Equal(2, colour.ReadInt32());
        Assert.Equal(Lobby.players[2].Color.r, colour.ReadSingle());
        var ready = bob.Next(ServerPackets.playerReadyState);
        Assert.Equal((2, true), (ready.ReadInt32(), ready.ReadBoolean()));

        // Four floats r, g, b, a; relayed to the game with bob's id 1 in front, as the game's own
        // colour reached bob with id 2.
        bob.Send(ClientPackets.playerNewColor, w => { w.Write(1f); w.Write(0f); w.Write(0f); w.Write(1f); });
        bob.Send(ClientPackets.playerReadyState, w => w.Write(true));
        Play.Until(() => Lobby.players[1].Ready);
        Assert.Equal(Color.red, Lobby.players[1].Color);
    }

    [Fact]
    public void AllReadyStartsTheMatchOnPlayerOnesMap()
    {
        using var play = new Play();
        play.Join("alice");
        Play.Until(() => Lobby != null && Lobby.players.Count == 1);
        Peer bob = play.Peer("bob");
        Play.Until(() => Lobby.players.Count == 2);
        bob.Send(ClientPackets.playerReadyState, w => w.Write(true));
        play.Do("click ReadyButton");
        var map = bob.Next(ServerPackets.map);
        Assert.Equal((16, 10, 2), (map.ReadInt32(), map.ReadInt32(), map.ReadInt32()));
        Play.Until(() => GameManager.instance != null && Play.Local<Settler>() != null);

        Assert.Equal("Turn 1", Play.Text("TurnInfo"));
        Assert.Equal(new[] { 1, 2 }, GameManager.instance.players.Keys.OrderBy(k => k));
        Assert.True(GameManager.instance.players[1].isLocal);
        Assert.Equal(Lobby.players[2].Color, GameManager.instance.players[2].color);
        Assert.Equal(new Vector3(5, 0, 5), Play.Local<Settler>().transform.position);
        Assert.Equal(1, GameManager.instance.unitPrefabs.IndexOf(GameManager.instance.GetUnitPrefab("Warrior")));
        Assert.Equal(1, GameManager.instance.unitPrefabs[1].stats.typeId);
        Play.Until(() => GameManager.instance.players[2].Interactables.Count == 1);
        Assert.IsType<NetworkUnit>(GameManager.instance.players[2].Interactables[0]);
    }
}
