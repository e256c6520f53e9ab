/*
 * Builds a level when the scene starts. array_gen2 walks a branching path of 4-unit cells, places
 * a room where a box cast finds nothing, and spawns enemy squads with a chance that grows along
 * the path. make_doors then closes each room side that has no neighbour, and set_player puts the
 * player at the origin and the exit in a random room. Rooms must exist before make_doors runs,
 * because it detects neighbours through their colliders. array_gen, build and wrong work on a byte
 * grid instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleGenerate : MonoBehaviour
{
  public byte[] map;
  public int map_size;
  public int cave_scale;
  List<GameObject> rooms = new List<GameObject>();
  void Start()
  {
    map = new byte[map_size * map_size];
    // The walk starts at cell (0,0), where the player is later placed, in a random direction.
    array_gen2(0,0, cave_scale, Random.Range(0,4),false, 0);
    make_doors();
    set_player();
  }

  /// <summary>
  /// Random walk from the grid centre marking cells, clamped to the edges; a pass then clears cells
  /// with no marked neighbour, and another clears cells with all four.
  /// </summary>
  void array_gen()
  {
    int x = map_size / 2;
    int y = x;
    for (int i = 0; i < cave_scale; i++)
    {
      map[x + y * map_size] = 1;
      switch (Random.Range(0, 4))
      {
        case 0: x++; break;
        case 1: y++; break;
        case 2: x--; break;
        case 3: y--; break;
      }
      x = x >= map_size ? map_size - 1 : x < 0 ? 0 : x;
      y = y >= map_size ? map_size - 1 : y < 0 ? 0 : y;
    }
    x = 0; y = 0;
    for (x = 0; x < map_size; x++)
      for (y = 0; y < map_size; y++)
      {
        int el = x + y * map_size;
        if (wrong(el, 0))
          map[el] = 0;
      }
    for (x = 0; x < map_size; x++)
      for (y = 0; y < map_size; y++)
      {
        int el = x + y * map_size;
        if (wrong(el, 4))
          map[el] = 0;
      }
  }
  void array_gen2(int x,int y,int count,int dir,bool onlyDir,int spawnChance)
  {
    if (count <= 0) return;
    // A zero-distance cast checks whether the cell is occupied, so revisited cells get no second
    // room; the walk and enemy rolls still continue from them.
    if (Physics2D.BoxCast(new Vector2(x,y)*4, new Vector2(3,3), 0,Vector2.zero).collider == null)
    {
      GameObject n = get_room;
      n.transform.position = new Vector3(x, y, 0) * 4;
      rooms.Add(n);
    }
    // spawnChance rises by 10 per step from 0, giving 0%, 10%, 20% and so on. A spawn sets it to
    // -10, so the next cell rolls at 0%.
    if (Random.Range(0,100)<spawnChance)
    {
      spawnChance =-10;
      GameObject s = get_enemy;
      s.transform.position = new Vector2(x, y) * 4;
      s.GetComponent<enemy_AI>().MakeStart();
    }
    int dir_x = x + (dir == 0 ? 1 : (dir == 2 ? -1 : 0)),
        dir_y = y + (dir == 1 ? 1 : (dir == 3 ? -1 : 0));
    // The straight step flips onlyDir, so branches start only from every other cell along a
    // corridor.
    array_gen2(dir_x, dir_y, count - 1, dir,!onlyDir, spawnChance+10);
    if (onlyDir) return;
    // The branch turns to one of the two perpendicular directions at random and gets two fewer
    // steps.
    dir = dir == 0 || dir == 2 ? (Random.value > .5f ? 1 : 3) : (Random.value > .5f ? 0 : 2);
    x += dir == 0 ? 1 : (dir == 2 ? -1 : 0);
    y += dir == 1 ? 1 : (dir == 3 ? -1 : 0);
    array_gen2(x, y, count - 2, dir,true, spawnChance+10);
  }

  void make_doors()
  {
    foreach (var i in rooms)
    {
      checkRoom(i.transform, new Vector2(4,0));
      checkRoom(i.transform, new Vector2(0,4));
      checkRoom(i.transform, new Vector2(-4, 0));
      checkRoom(i.transform, new Vector2(0, -4));
    }
  }

  void checkRoom(Transform t, Vector2 offset)
  {
    // A 3.8-unit box at the neighbouring cell; if nothing is there, a door is placed at the room
    // centre facing that side. Offset (4,0) gives 180°.
    if (Physics2D.BoxCast(new Vector2(t.position.x, t.position.y) + offset, new Vector2(3.8f, 3.8f), 0, Vector2.zero).collider != null) return;
    GameObject d = get_door;
    d.transform.position = t.position;
    d.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(offset.y,offset.x)*Mathf.Rad2Deg+180f);
  }

  void set_player()
  {
    GameObject p = get_player;
    // The origin is always the first cell, so the player starts in a room.
    p.transform.position = Vector2.zero;
    GameObject e = get_escape;
    // The exit may land in any room, including the start room; its position is stored for the E
    // checks.
    e.transform.position = rooms[Random.Range(0,rooms.Count)].transform.position;
    GetControll.escape_pos = e.transform.position;
  }

  void build()
  {
    for (int i = 0; i < map.Length; i++)
      if (map[i] != 0)
      {
        GameObject m = get_room;
        int y = i / map_size;
        // Turns a cell index into coordinates centred on the grid, scaled by 10. With map_size 10,
        // i = 23 gives (-20,-30).
        m.transform.position = new Vector3(i - y * map_size - map_size / 2f, y - map_size / 2f, 0) * 10;
      }
  }

  /// <summary>
  /// Counts how many of the four index neighbours equal 1 and returns whether that count equals
  /// cnt.
  /// </summary>
  bool wrong(int el, int cnt)
  {
    int c = 0;
    if (el + 1 < map.Length)
      c += map[el + 1] == 1 ? 1 : 0;
    if (el - 1 > 0)
      c += map[(el - 1)] == 1 ? 1 : 0;
    if (el + map_size < map.Length)
      c += map[el + (map_size)] == 1 ? 1 : 0;
    if (el - (map_size) > 0)
      c += map[(el - (map_size))] == 1 ? 1 : 0;
    return c == cnt;
  }
  /// <summary>
  /// Prefabs are loaded from Resources on first use and cached statically; each get_ property
  /// instantiates a new copy.
  /// </summary>
  static Object room;
  static Object door;
  static Object player;
  static Object enemy;
  static Object escape;
  static Object load_room { get { if (room == null) room = Resources.Load("Structure/ROOM"); return room; } }
  public static GameObject get_room { get { return Instantiate(load_room) as GameObject; } }
  static Object load_door { get { if (door == null) door = Resources.Load("Structure/door"); return door; } }
  public static GameObject get_door { get { return Instantiate(load_door) as GameObject; } }
  static Object load_player { get { if (player == null) player = Resources.Load("Structure/player"); return player; } }
  public static GameObject get_player { get { return Instantiate(load_player) as GameObject; } }
  static Object load_enemy { get { if (enemy == null) enemy = Resources.Load("Structure/enemy"); return enemy; } }
  public static GameObject get_enemy { get { return Instantiate(load_enemy) as GameObject; } }
  static Object load_escape { get { if (escape == null) escape = Resources.Load("Structure/escape"); return escape; } }
  public static GameObject get_escape { get { return Instantiate(load_escape) as GameObject; } }
}
