/*
 * Defines spells as an abstract base that every spell must implement. The base carries reload
 * time, strength and rarity, and each spell supplies an action on a tank, a display name and
 * description, a setup step and a copy. FireBall is one concrete spell with its own name and
 * description.
 */
using UnityEngine;

public static class magic_structure
{
    /// <summary>
    /// Serializable so Unity can store the public fields of spell instances.
    /// </summary>
    [System.Serializable]
    public abstract class Magic
    {
        public float reloadTime;
        public float strength;
        public int rarity;

        public abstract void DO(tank_structure.Tank tank);
        public abstract string get_descr();
        public abstract string get_name();
        public abstract void initiate();
        public abstract object Clone();
    }

    [System.Serializable]
    public class FireBall : Magic
    {
        public FireBall()
        {

        }
        public override void DO(tank_structure.Tank tank)
        {
            throw new System.NotSupportedException();
        }

        public override string get_descr()
        {
            return "launches a fireball that deals area damage in an explosion";
        }

        public override string get_name()
        {
            return "Fire Ball";
        }

        public override void initiate()
        {
            throw new System.NotSupportedException();
        }
        public override object Clone()
        {
            throw new System.NotSupportedException();
        }
    }
}
