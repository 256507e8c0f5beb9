/*
 * Runs the game with a Steam persona set through STEAM_PERSONA, so it greets itself, prints the
 * received message and quits; then ExpectingClient is checked for a friend and for another id.
 */
using System;
using UnityEngine;
using Xunit;

public class SteamTests
{
    [Fact]
    public void SignedInTesterGreetsItselfAndQuitsOnTheMessage()
    {
        Environment.SetEnvironmentVariable("STEAM_PERSONA", "Sample Tester");
        try
        {
            using var play = new Play();
            Play.Frames(2);
            Assert.Contains("Received a message: Hello!", play.output.ToString());
            Assert.True(Engine.quit);
            // Sessions are accepted from friends only.
            SteamScript steam = GameObject.Find("SteamScript").GetComponent<SteamScript>();
            Assert.True(steam.ExpectingClient(Steamworks.SteamFriends.GetFriendByIndex(0, Steamworks.EFriendFlags.k_EFriendFlagImmediate)));
            Assert.False(steam.ExpectingClient(new Steamworks.CSteamID { m_SteamID = 76561198000000002 }));
        }
        finally
        {
            // Cleared even on failure, so later tests start without a signed-in persona.
            Environment.SetEnvironmentVariable("STEAM_PERSONA", null);
        }
    }
}
