/*
 * Detail panel for a Clothes item, opened from the inventory's about button. Upd clears the
 * previous buff rows, sizes the three armor bars, adds one row per buff and shows the panel. OFF
 * hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static tank_structure;

public class lvlUp_ArmorAbout : MonoBehaviour {
    public GameObject objOff;
    public RectTransform[] armor_bars; // body, tower, barrel

    public Transform buff_parent;
    Object buff_about = null;

    List<GameObject> all_buffs = new List<GameObject>();

    public void Start()
    {
        // Inventory about buttons reach this panel through this static reference.
        Inventory_Controller.armorMenu = this;
    }

    public void Upd(Clothes item)
    {
        foreach (var g in all_buffs)
            Object.Destroy(g);
        all_buffs.Clear();
        // Module_Type values index armor_bars. The width is 43.62 at 100 armor, so 50 armor gives
        // 21.81.
        armor_bars[Module_Type.BODY].sizeDelta = new Vector2(43.62f * (item.s.BodyArmor / 100f),28.125f);
        armor_bars[Module_Type.TOWER].sizeDelta = new Vector2(43.62f * (item.s.TowerArmor / 100f), 28.125f);
        armor_bars[Module_Type.BARREL].sizeDelta = new Vector2(43.62f * (item.s.BarrelArmor / 100f), 28.125f);

        for (int i =0;i<item.buffs.Length; i++)
        {
            GameObject g = Object.Instantiate(get_buff_about) as GameObject;
            g.transform.SetParent(buff_parent, false);
           Text[] texts =  g.GetComponentsInChildren<Text>();
            foreach(var t in texts)
            {
                if (t.name == "NAME_TEXT")
                    t.text = item.buffs[i].get_name();
                if (t.name == "TIME_TEXT")
                    t.text = item.buffs[i].infinity ? "Infinity" : string.Format("{0:F2}sec.",item.buffs[i].time);
                if (t.name == "DESCR_TEXT")
                    t.text = item.buffs[i].get_descr(lvlUp_Controller.myTank);
            }
            Image[] imgs = g.GetComponentsInChildren<Image>();
            foreach (var t in imgs)
            {
                if (t.name == "STR_BAR")
                    t.rectTransform.sizeDelta = new Vector2(166 * item.buffs[i].strength, 28.125f);
                if (t.name == "RARE_IMAGE")
                    t.color = load_rarearc.col_byRare[item.buffs[i].rarity];
            }
            all_buffs.Add(g);
        }


        objOff.SetActive(true);
    }

    public void OFF()
    {
        objOff.SetActive(false);
    }

    Object get_buff_about
    {
        get
        {
            // Loaded from Resources once, then reused.
            buff_about = buff_about ?? Resources.Load("UI/BuffShow");
            return buff_about;
        }
    }


}
