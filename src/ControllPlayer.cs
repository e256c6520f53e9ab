/*
 * Drives the player's tank. Start builds the shared static tank, loads its saved state, and
 * creates the status bar. It then hooks death to a level restart and damage to bar refreshes, and
 * starts the soul counter animation. Each physics step reads aim and movement input and eases the
 * camera toward the tank. Each frame computes the point the barrel currently points at, fires or
 * parries on a press, and checks the E key near the exit or the return point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControllPlayer : MonoBehaviour
{
  public Camera cam;
  public Text[] soulText;

  private Transform camT;
  /// <summary>
  /// Static so that UI_controll, GetControll and enemy_AI can reach the player's tank; every Start
  /// replaces it.
  /// </summary>
  public static tank_structure.Tank myTank;
  private AI_TankBar myBar;
  private float soul_show;

  void Start()
  {
    cam = Camera.main;
    myTank = new tank_structure.Tank(gameObject, this);
    myTank.LoadFromFile(Application.dataPath + "\\player.save");
    myTank.lProperty.UpdateProperty(myTank.stats, myTank.pstats);
    camT = cam.transform;
    myTank.make_GotDie += restart;
    myBar = (Instantiate(Resources.Load("PLAYERBAR")) as GameObject).GetComponent<AI_TankBar>();
    soulText = new Text[2];
    // The bar prefab's Text children named soulShow_text and addSoul_text fill slots 0 and 1,
    // which soul_up then updates.
    foreach (Text i in myBar.gameObject.GetComponentsInChildren<Text>())
      if (i.name == "soulShow_text")
        soulText[0] = i;
      else if (i.name == "addSoul_text")
        soulText[1] = i;
    myBar.MakeStart(myTank.me);
    myTank.UpdateMass();
    myTank.myBar = myBar;
    myTank.make_GotDamage+= GetDamage;
    myTank.make_GotFreeDamage += GetDamage;
    StartCoroutine(soul_up());
    tank_structure.ResetObjs();
  }

  void Update()
  {
    barrel_lookUpdate();
    // Presses last one frame, so they are read here and not in the fixed step.
    if (Input.GetMouseButtonDown(0))
      myTank.Fire(false);
    if (Input.GetMouseButtonDown(1))
      myTank.Fire(true);
    if (Input.GetKeyDown(KeyCode.Q))
      myTank.Parry();
    // E within 2 units of escape_pos goes one level deeper; E within 2 units of back_pos returns
    // to the menu path.
    if (Input.GetKeyDown(KeyCode.E))
      if (Vector3.Distance(myTank.me.position, GetControll.escape_pos) < 2f)
        GetControll.NextLevel();
    if (Input.GetKeyDown(KeyCode.E))
      if (Vector3.Distance(myTank.me.position, GetControll.back_pos) < 2f)
        GetControll.ReturnToMenu();
  }

  void FixedUpdate()
  {
    controll();
    camera_controll();
  }

  void restart(tank_structure.Tank tank)
  {
    StopAllCoroutines();
    LevelsLogic.RestartLevel();
  }

  void controll()
  {
    myTank.LookTo(myTank.tower, UI_controll.aim_pos, myTank.lProperty.TowerRotateSpeed);
    myTank.LookTo(myTank.barrel, UI_controll.aim_pos, myTank.lProperty.BarrelRotateSpeed);

    // While the middle mouse button is held, the tank steers toward the aim point through
    // MoveLocal and localDir instead of the keyboard axes.
    if (!Input.GetMouseButton(2))
      myTank.MoveTo(GetControll.move_dir);
    else
    { myTank.MoveLocal(UI_controll.aim_pos);
      myTank.MoveTo(myTank.localDir);
    }
  }

  void camera_controll()
  {
    // The camera stays 10 units behind on z and turns with the tank, offset by -90°, so the tank's
    // facing points up the screen.
    camT.position = Vector3.Lerp(camT.position, myTank.me.position - new Vector3(0f, 0f, 10f), 8f * Time.deltaTime);
    camT.rotation = Quaternion.Lerp(camT.rotation, myTank.me.rotation*Quaternion.Euler(0,0,-90), 2f * Time.deltaTime);
  }

  void barrel_lookUpdate()
  {
    // A point along the barrel's facing, as far away as the aim point. With the barrel at (0,0)
    // facing +x and the aim at (0,5), the result is (5,0); the second crosshair is drawn there.
    barrel_look = myTank.barrel.currentT.right * ((Vector3)UI_controll.aim_pos - myTank.barrel.currentT.position).magnitude + myTank.barrel.currentT.position;

  }

  public static Vector3 barrel_look;

  public void GetDamage(tank_structure.Tank g)
  {
    // Bars 0, 1 and 2 show body, tower and barrel status in that order.
    myBar.bars[0].UpdateVal(myTank.body.status);
    myBar.bars[1].UpdateVal(myTank.tower.status);
    myBar.bars[2].UpdateVal(myTank.barrel.status);
  }

  /// <summary>
  /// The shown soul count eases toward the real total each frame. While the gap is 5 or more, the
  /// "+N" popup fades in and grows toward size 26; otherwise it fades out and shrinks toward 3.
  /// After gaining 100 souls, the popup first shows +100 and then counts down as the total catches
  /// up.
  /// </summary>
  IEnumerator soul_up()
  {
    float font = 26;
    while (true)
    {
      yield return new WaitForEndOfFrame();
      soul_show = Mathf.Lerp(soul_show, myTank.souls, 1.5f * Time.deltaTime);
      soulText[0].text = string.Format("{0:F0}",soul_show);
      soulText[1].color = Color.Lerp(soulText[1].color, myTank.souls - soul_show < 5 ? new Color(0, 0, 0, 0) : new Color(1, 1, 1, 1), 8 * Time.deltaTime);
      soulText[1].fontSize = Mathf.RoundToInt(font);
      font = Mathf.Lerp(font, myTank.souls - soul_show < 5 ? 3 : 26, 8 * Time.deltaTime);
      soulText[1].text = string.Format("+{0:F0}",myTank.souls - soul_show);
    }
  }
}
