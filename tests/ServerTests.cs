using Xunit;

public class ServerTests
{
    // Changes go to the other players only; spawn requests get the next key and go to all; when all are ready
    // the match starts, and in the match the next turn; a leaver is announced to the rest.
    [Fact]
    public void ServerRelaysToWhomTheProtocolSays()
    {
        using var play = new Play();
        Peer one = play.Peer("one", Play.FixedMap());
        Peer two = play.Peer("two");
        one.Next(ServerPackets.playerJoin);
        var join = one.Next(ServerPackets.playerJoin);
        Assert.Equal((2, "two"), (join.ReadInt32(), join.ReadString()));
        one.Send(ClientPackets.playerNewColor, w => { w.Write(1f); w.Write(1f); w.Write(1f); w.Write(1f); });
        Assert.Equal(1, two.Next(ServerPackets.playerNewColor).ReadInt32());
        one.Send(ClientPackets.playerReadyState, w => w.Write(true));
        two.Send(ClientPackets.playerReadyState, w => w.Write(true));
        Assert.Equal(8, two.Next(ServerPackets.map).ReadInt32());
        two.Next(ServerPackets.startGameScene);
        foreach (Peer peer in new[] { one, two })
        {
            Assert.Equal(new[] { 1, 0, 1, 2, 3 }, Play.Ints(peer.Next(ServerPackets.spawnUnit), 5));
            Assert.Equal(new[] { 2, 0, 2, 5, 3 }, Play.Ints(peer.Next(ServerPackets.spawnUnit), 5));
        }

        two.Send(ClientPackets.spawnUnit, w => { w.Write(1); w.Write(4); w.Write(2); });
        Assert.Equal(new[] { 2, 1, 3, 4, 2 }, Play.Ints(one.Next(ServerPackets.spawnUnit), 5));
        Assert.Equal(new[] { 2, 1, 3, 4, 2 }, Play.Ints(two.Next(ServerPackets.spawnUnit), 5));
        one.Send(ClientPackets.playerReadyState, w => w.Write(true));
        two.Send(ClientPackets.playerReadyState, w => w.Write(true));
        two.Next(ServerPackets.nextTurn);
        Assert.False(one.Got(ServerPackets.playerNewColor));
        one.Dispose();
        Assert.Equal(1, two.Next(ServerPackets.playerDisconnect).ReadInt32());
    }
}
