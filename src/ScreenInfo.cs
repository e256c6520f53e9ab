/*
 * Spawns floating UI pop-ups and animates them with two coroutines. Make_DamageText builds a
 * signed damage label, optionally with a block line, and queues it to drift diagonally for one
 * second. Make_BuffUse adds a buff window under a tank's bar and queues it without motion for the
 * buff's duration. instantiate clears both queues and starts the loops on the player tank's
 * mParent, so ControllPlayer.myTank must exist first. Each loop destroys an entry once its time
 * runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static tank_structure;

[CreateAssetMenu(fileName ="ScreenInfo", menuName ="Screen Info")]
public class ScreenInfo : ScriptableObject {

   public Object DamageBG;
   public Object DamageText;
   public Color plusTextColor;
   public Color munisTextColor;



    public Object BuffWindow;
    public Color badBuffColor;
    public Color nobadBuffColor;

    /// <summary>
    /// One animated pop-up: its transform, its per-frame drift and its remaining seconds.
    /// maxLifeTime keeps the starting value.
    /// </summary>
    class move_obj
    {
        public Transform t;
        public Vector3 dir;
        public float maxLifeTime;
        public float life_Time;
        public move_obj(GameObject g, Vector3 d, float t)
        {
            this.t = g.transform;
            dir = d;
            life_Time = t;
            maxLifeTime = life_Time;
        }
    }
    /// <summary>
    /// Holds damage pop-ups and is filled through getset_q. queue_move2 holds buff windows and has
    /// no size cap.
    /// </summary>
    List<move_obj> queue_move = new List<move_obj>();
    List<move_obj> queue_move2 = new List<move_obj>();

    public void Make_DamageText(Vector2 pos, float info, float block)
    {
        GameObject bg = Object.Instantiate(DamageBG) as GameObject;
        bg.transform.position = pos;
        GameObject t = Object.Instantiate(DamageText) as GameObject; // 2D UI element
        t.transform.SetParent(bg.GetComponentInChildren<Image>().transform, false);
        t.transform.localScale = new Vector3(1, 1, 1);
        // Uses one decimal and an explicit sign: 12.345 shows as +12.3 and -5 as -5.0. A value of
        // 0 gets the minus sign and the minus color.
        t.GetComponentInChildren<Text>().text = ((info > 0) ? "+" : "-") + $"{Mathf.Abs(info):F1}";
        t.GetComponentInChildren<Text>().color = (info > 0) ? plusTextColor : munisTextColor;

        // A block of -1 means no block line. Any other value is shown as a percentage, so 25
        // becomes "25.0% off".
        if (block != -1)
        {
            GameObject b = Object.Instantiate(DamageText) as GameObject; // 2D UI element
            b.transform.SetParent(bg.GetComponentInChildren<Image>().transform, false);
            b.transform.localScale = new Vector3(1, 1, 1);
            b.GetComponentInChildren<Text>().text = $"{block:F1}% off";
            b.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);
        }

        // Each axis gets a magnitude between 0.01 and 0.03 with a random sign, so the label drifts
        // diagonally. Its lifetime is one second.
        getset_q =new move_obj( bg, new Vector3(Random.Range(0.01f, 0.03f) * (Random.value > 0.5 ? 1 : -1),Random.Range(0.01f, 0.03f) * (Random.value > 0.5 ? 1 : -1),0), 1);



    }


    public void Make_BuffUse(string name, string info, Tank t, float time)
    {
        GameObject g =Object.Instantiate(BuffWindow) as GameObject;
        g.transform.SetParent(t.myBar.buffParent, false);
        g.transform.localScale = new Vector3(1, 1, 1);

     Text[] items =  g.GetComponentsInChildren<Text>();
        foreach(var i in items)
            if(i.name == "BIE_text")
            {
                i.text = name;
            }
            else if( i.name == "BIE_info")
            {
                i.text = info;
                if(info.Length == 0)
                    i.fontSize = 3;
            }
        g.GetComponent<Image>().color = badBuffColor;

        queue_move2.Add(new move_obj(g, Vector3.zero, time));

    }
    /// <summary>
    /// The setter inserts at the front and silently drops the item once 100 are queued. The getter
    /// pops the last, oldest item, or returns null when the list is empty.
    /// </summary>
    move_obj getset_q
    {
        get
        {
            if (queue_move.Count == 0) return null;
            move_obj r = queue_move[queue_move.Count - 1];
            queue_move.RemoveAt(queue_move.Count - 1);
            return r;
        }
        set
        {
            if (queue_move.Count >= 100) return;
            queue_move.Insert(0, value);
        }
    }


    public void instantiate()
    {
        ControllPlayer.myTank.mParent.StopCoroutine(ui_move());
        ControllPlayer.myTank.mParent.StopCoroutine(ui_move2());
        queue_move.Clear();
        queue_move2.Clear();
        ControllPlayer.myTank.mParent.StartCoroutine(ui_move());
        ControllPlayer.myTank.mParent.StartCoroutine(ui_move2());
    }


    IEnumerator ui_move()
    {
        while (ControllPlayer.myTank.me.gameObject != null)
        {
            yield return new WaitForEndOfFrame();
            for(int i =0; i < queue_move.Count; i++)
            {
                move_obj t = queue_move[i];
                if (t == null) continue;
                if (t.t.gameObject == null) continue;
                if (ControllPlayer.myTank.me.gameObject == null) continue;

         // Lerping from p to p + dir by 12·deltaTime moves exactly dir·12·deltaTime. At 60 fps
         // that is 0.2 of dir per frame.
         t.t.position = Vector3.Lerp(t.t.position, t.t.position + t.dir, 12 * Time.deltaTime);
                // Rolls the pop-up to match the camera's roll, taken from the angle of the
                // camera's right vector.
                t.t.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(Camera.main.transform.right.y,Camera.main.transform.right.x) * Mathf.Rad2Deg);
                t.life_Time -= Time.deltaTime;
                if(t.life_Time < 0)
                {
                    queue_move.RemoveAt(i);
                    Object.Destroy(t.t.gameObject);
                    // Removes at most one expired entry per frame. Breaking here also avoids
                    // skipping the element that shifts into index i.
                    break;
                }



            }

        }
    }

    IEnumerator ui_move2()
    {
        while (ControllPlayer.myTank.me.gameObject != null)
        {
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < queue_move2.Count; i++)
            {
                move_obj t = queue_move2[i];
                if (t == null) continue;
                if (t.t == null) continue;
                if (t.t.gameObject == null) continue;
                if (ControllPlayer.myTank.me.gameObject == null) continue;


                t.life_Time -= Time.deltaTime;

                if (t.life_Time <= 0.1f)
                {
                    // Shrinks the window over its last 0.1 s: with 0.05 s left, the scale is 0.5.
                    t.t.localScale = new Vector3(t.life_Time / 0.1f, t.life_Time / 0.1f, 1);

                }

                if (t.life_Time < 0)
                {
                    queue_move2.RemoveAt(i);
                    Object.Destroy(t.t.gameObject);
                    break;
                }



            }

        }
    }

}
