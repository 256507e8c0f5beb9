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
        }
        finally
        {
            Environment.SetEnvironmentVariable("STEAM_PERSONA", null);
        }
    }
}
