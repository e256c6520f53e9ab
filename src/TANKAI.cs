/*
 * Squad AI that hands out live tanks one at a time in round-robin order. It drops tanks whose
 * object is gone and raises call_dead once none remain. It also raises an alarm when a position
 * comes within 3 units and can move every unit to its own position. Each unit re-rolls its offset
 * when its randomized timer expires.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ai_structure
{
    public class TankAI
    {
        public List<Unit> _tanks;
        public Transform me;
        public bool alarm;
        public delegate void dead();
        public event dead call_dead;

        private int counter = -1;
        public TankAI(GameObject g)
        {
            _tanks = new List<Unit>();
            me = g.transform;
        }

        public Unit GetNext
        {
            get
            {
                // Raises call_dead once, on the first read that finds the list empty; later reads
                // and reads with no handler get -1 from getCounter, so the result is still null.
                if (_tanks.Count == 0 && call_dead != null)
                {
                    call_dead();
                    call_dead = null;
                    return null;
                }
                int c = getCounter();
                if (c == -1)
                {
                    return null;
                }
                return _tanks[c];
            }
        }

        private int getCounter()
        {
            if (_tanks.Count == 0)
            {
                return -1;
            }
            counter++;
            if (counter >= _tanks.Count)
            {
                counter = 0;
            }
            // RemoveAt shifts the next tank into this slot, so counter steps back and the retry
            // increments onto it; recursion stops once the list empties.
            if (_tanks[counter]._tank.me == null)
            {
                _tanks.RemoveAt(counter);
                counter--;
                return getCounter();
            }
            return counter;
        }
        public void enemy_check(Vector3 pos)
        {
            if (Vector3.Distance(pos, me.position) < 3f)
            {
                alarm = true;
            }
        }

        public void reset_pos()
        {
            foreach (Unit u in _tanks)
            {
                u._tank.me.position = me.position;
            }
        }

    }

    public class Unit
    {
        public tank_structure.Tank _tank;
        public Vector2 offset;
        public timer change_offset;

        public Unit(tank_structure.Tank t)
        {
            _tank = t;
            change_offset = new timer();
            change_offset.max_time = 30f;
        }

        public void make_ChangeOffset()
        {
            if (!change_offset.out_timer)
            {
                return;
            }
            offset = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
        }
    }

    public class timer
    {
        public float max_time = 1f;
        float time = 1f;
        public timer()
        {

        }
        public bool out_timer
        {
            get
            {
                // Each read consumes a frame's deltaTime, so read it once per frame.
                time -= Time.deltaTime;
                if (time > 0)
                {
                    return false;
                }
                // The next interval is random between 0 and max_time.
                time = Random.Range(0, max_time);
                return true;
            }
        }
    }
}
