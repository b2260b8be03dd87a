/*
 * Loads a scene that holds only an AppQuit object, then checks that no quit is requested by 0.6 s
 * but one is within the next 0.3 s.
 */
using UnityEngine;
using Xunit;

namespace DungeonPark.Tests
{
    public class EngineTests
    {
        [Fact]
        public void AppQuitQuitsTheGameSevenTenthsOfASecondAfterItStarts()
        {
            Host.Reset();
            Host.RegisterScene("Quit", () => new GameObject("AppQuit").AddComponent<AppQuit>());
            Application.LoadLevel("Quit");

            Host.Run(0.6f);
            Assert.False(Host.QuitRequested);

            Assert.True(Host.Run(0.3f, () => Host.QuitRequested));
        }
    }
}
