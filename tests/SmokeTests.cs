using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void MenuStartsAndLevelOpens()
    {
        OpenLevel(1);
        Host.Wait(1.5f);
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.True(PlayerCollision.player.transform.position.x > 3);
        Assert.Empty(Host.Errors);
    }
}
