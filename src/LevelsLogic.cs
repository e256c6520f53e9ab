/*
 * Switches scenes: death loads deathScreen, and LoadMain clears shared tank objects, hides and
 * locks the cursor, then loads mainLevel asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LevelsLogic
{
  public static void RestartLevel()
  {
    SceneManager.LoadSceneAsync("deathScreen", LoadSceneMode.Single);
  }
  public static void LoadMain()
  {
    tank_structure.ResetObjs();
    Cursor.visible = false;
    Cursor.lockState = CursorLockMode.Locked;
    SceneManager.LoadSceneAsync("mainLevel", LoadSceneMode.Single);
  }

}
