/*
 * Runs the HUD. The crosshair is placed in a 1920×1080 reference layout and turned into a world
 * aim point, aim_pos, that tanks read. A second marker shows where the barrel currently points.
 * The E prompt appears near the exit or the return point, and the reload circle fills as reload
 * progresses.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_controll : MonoBehaviour
{
  public RectTransform[] aim;
  public Image reloadCircle;
  public Text levelText;
  public GameObject E_text;
  public Camera cam;
  public static Vector2 aim_pos;

  void Start()
  {
    cam = Camera.main;
    levelText.text = "Find a way out!\r\nDEPTH : " + GetControll.level_now;
  }

  void Update()
  {
    aim_controll();
    E_text.SetActive(Vector3.Distance(ControllPlayer.myTank.me.position, GetControll.escape_pos) < 2f || Vector3.Distance(ControllPlayer.myTank.me.position, GetControll.back_pos) < 2f);
  }

  void aim_controll()
  {
    // aim_pos uses the crosshair position from before this frame's move, so it trails the mouse by
    // one frame. On a 1280-pixel-wide screen, anchored x 960 maps to pixel 640.
    aim_pos = cam.ScreenToWorldPoint(new Vector3((aim[0].anchoredPosition.x * cam.pixelWidth / 1920), (aim[0].anchoredPosition.y * cam.pixelHeight / 1080), 10f));
    aim[0].anchoredPosition = new Vector2(Input.mousePosition.x * 1920 / cam.pixelWidth, Input.mousePosition.y * 1080 / cam.pixelHeight);
    aim[1].anchoredPosition = cam.WorldToScreenPoint(new Vector3(ControllPlayer.barrel_look.x, ControllPlayer.barrel_look.y, 0));
    aim[1].anchoredPosition = new Vector2(aim[1].anchoredPosition.x * 1920 / cam.pixelWidth, aim[1].anchoredPosition.y * 1080 / cam.pixelHeight);
    // With a 2 s reload and 0.5 s left, the target fill is 0.75.
    reloadCircle.fillAmount = Mathf.Lerp(reloadCircle.fillAmount, (ControllPlayer.myTank.lProperty.ReloadTime - ControllPlayer.myTank.reloadTime) / ControllPlayer.myTank.lProperty.ReloadTime, 15 * Time.deltaTime);
  }
}
