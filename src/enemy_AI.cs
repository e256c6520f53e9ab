/*
 * Controls one enemy squad. MakeStart, which the level generator calls, creates 1 to 4 tanks and
 * scales their stats and soul reward by level depth. It marks the squad alarmed when any tank is
 * damaged, and it destroys the object after paying souls when the squad dies. Each physics step
 * drives one unit. An alarmed squad closes on the player and fires; otherwise the units hold
 * formation around the squad's own position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class enemy_AI : MonoBehaviour
{
  public ai_structure.TankAI myAI;
  Transform player;
  bool started;

  public void MakeStart()
  {
    started = true;
    myAI = new ai_structure.TankAI(gameObject);
    // The int upper bound is exclusive, so the squad has 1 to 4 tanks.
    int cnt = UnityEngine.Random.Range(1, 5);
    while (myAI._tanks.Count < cnt)
    {
      myAI._tanks.Add(new ai_structure.Unit(tank_structure.get_tank(this)));
      myAI._tanks[myAI._tanks.Count - 1]._tank.make_GotDamage += gotDamage;
    }
    myAI.reset_pos();
    myAI.call_dead += isDead;
    foreach (var i in myAI._tanks)
    {
      i._tank.FillInventory();
      i._tank.UpdateMass();
      i._tank.InitiateStatusBars();
      // Each depth adds 5 stat points and 200 souls per tank; at depth 3 that is +15 points and
      // 600 souls.
      i._tank.pstats += GetControll.level_now*5;
      i._tank.lProperty.UpdateProperty(i._tank.stats, i._tank.pstats);
      i._tank.GiveSoul(GetControll.level_now * 200);
    }
    StartCoroutine(check_player());
  }

  void Update()
  {
    if (!started)
      return;
    if (player == null)
    {
      if (GameObject.FindWithTag("Player"))
        player = GameObject.FindWithTag("Player").transform;
      return;
    }
  }
  void FixedUpdate()
  {
    if (!started)
      return;
    if (player == null)
    {
      if (GameObject.FindWithTag("Player"))
        player = GameObject.FindWithTag("Player").transform;
      return;
    }
    unit_controll();
  }

  void unit_controll()
  {
    // Only the unit returned by GetNext is driven this step.
    var u = myAI.GetNext;
    if (u == null || u._tank == null || u._tank.me == null) return;
    u.make_ChangeOffset();
    if (myAI.alarm)
      angry_controll(u);
    else
      peace_controll(u);
  }

  void angry_controll(ai_structure.Unit u)
  {
    // Offsets are scaled by 3 so units spread around the player. About 20% of shots use the
    // alternate fire mode.
    u._tank.MoveLocal((Vector2)player.position + u.offset*3);
    u._tank.MoveTo(u._tank.localDir);
    u._tank.LookTo(u._tank.tower, player.position, u._tank.lProperty.TowerRotateSpeed);
    u._tank.LookTo(u._tank.barrel, player.position, u._tank.lProperty.BarrelRotateSpeed);
    u._tank.Fire(Random.value > 0.8f);
  }

  void peace_controll(ai_structure.Unit u)
  {
    u._tank.MoveLocal((Vector2)myAI.me.position + u.offset*4);
    u._tank.MoveTo(u._tank.localDir);
  }

  public void gotDamage(tank_structure.Tank g)
  {
    // Damage to any one tank alerts the whole squad.
    myAI.alarm = true;
  }

  void isDead()
  {
    // A destroyed squad gives the player 2000 souls per level depth.
    ControllPlayer.myTank.GiveSoul(GetControll.level_now * 2000);
    Destroy(this.gameObject);
  }

  IEnumerator check_player()
  {
    while (true)
    {
      yield return new WaitForEndOfFrame();
      if (player != null)
        myAI.enemy_check(player.position);
    }
  }
}
