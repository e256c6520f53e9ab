/*
 * Holds global game state: level depth, free_level, the exit and return positions, and the mouse
 * and movement input read each frame. It writes the level state to a binary file, and NextLevel
 * and ReturnToMenu save both level and tank before loading the lvlUp scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GetControll : MonoBehaviour
{
  public Camera cam;
  public static Vector2 move_dir;
  public static Vector3 mouse_pos;
  public static int level_now = 1;
  public static int free_level = 0;
  /// <summary>
  /// Starts far away until the level generator sets it, so the exit prompt cannot show early.
  /// </summary>
  public  static Vector3 escape_pos = new Vector3(1000, 1000);
  public static Vector3 back_pos = new Vector3(0, 0);

  public void Start()
  {
    LoadFromFile(Application.dataPath + "\\levelControll.save");
  }

  public static void LoadFromFile(string file)
  {
    if (!System.IO.File.Exists(file))
      return;
    System.IO.FileStream fileStream = System.IO.File.Open(file, System.IO.FileMode.Open);
    var binary = new System.IO.BinaryReader(fileStream);
    // Only the first int, level_now, is read back; free_level keeps its current static value.
    if (fileStream.Length >= sizeof(int))
      level_now = binary.ReadInt32();
    fileStream.Close();
  }

  public static void SaveToFile(string file)
  {
    System.IO.FileStream fileStream = System.IO.File.Create(file);
    var binary = new System.IO.BinaryWriter(fileStream);
    binary.Write(level_now);
    binary.Write(free_level);
    binary.Flush();
    fileStream.Close();
  }

  public static void NextLevel()
  {
    // Leaving depth 3 sets free_level to 5 and level_now to 4.
    free_level = 2 + level_now;
    level_now++;
    SaveToFile(Application.dataPath + "\\levelControll.save");
    Cursor.visible = true;
    Cursor.lockState = CursorLockMode.None;
    ControllPlayer.myTank.SaveToFile(Application.dataPath + "\\player.save");
    SceneManager.LoadScene("lvlUp");
  }

  public static void ReturnToMenu()
  {
    // Returning keeps the depth but sets free_level to 0, then takes the same save and scene path.
    free_level =0;
    SaveToFile(Application.dataPath + "\\levelControll.save");
    Cursor.visible = true;
    Cursor.lockState = CursorLockMode.None;
    ControllPlayer.myTank.SaveToFile(Application.dataPath + "\\player.save");
    SceneManager.LoadScene("lvlUp");
  }

  void Update()
  {
    // The z of 10 puts the point on the gameplay plane in front of the camera.
    mouse_pos = cam.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10));
    move();
  }

  void move()
  {
    move_dir = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
  }
}
