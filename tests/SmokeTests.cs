using Xunit;
using UnityEngine;

namespace Tests
{
  public class SmokeTests
  {
    [Fact]
    public void MainMenuPlayLoadsLevel()
    {
      G.Open("mainMenu");
      G.Run("click Play", "frames 2");
      Assert.NotNull(GameObject.FindWithTag("Player"));
      Assert.False(Cursor.visible);
      Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }
  }
}
