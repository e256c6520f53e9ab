/*
 * Rebuilds the tank's inventory list in the UI. Each call destroys the entries from the previous
 * call, then creates one cached prefab per inventory slot. It colors each label by rarity and dims
 * the body, tower or barrel icon unless that slot is in use. Clicking an entry uses the item and
 * records Clothes as the in-use slot for its module. It then asks the level-up controller to
 * refresh, which calls back into this rebuild, so cntr and armorMenu must be assigned before any
 * click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static tank_structure;

public static class Inventory_Controller
{
    /// <summary>
    /// Entries created by the last fill_inventory call. The list is static, so every caller shares
    /// it.
    /// </summary>
    static List<GameObject> invEls = new List<GameObject>();
    public static lvlUp_Controller cntr;
    public static lvlUp_ArmorAbout armorMenu;

    public static void fill_inventory(Transform parent, Tank tank)
    {
        foreach (var i in invEls)
            Object.Destroy(i);
        invEls.Clear();


        for (int i =0;i<tank.inventory.Length; i++)
        {
            GameObject g = Object.Instantiate(get_inventory_element) as GameObject;
            invEls.Add(g);
            g.transform.SetParent(parent, false);
            g.GetComponentInChildren<Text>().text = tank.inventory[i].name;
            g.GetComponentInChildren<Text>().color = load_rarearc.col_byRare[tank.inventory[i].rarity];
            // Copies the loop index so each listener keeps its own slot. A lambda capturing i
            // would see the final value of the shared for-loop variable.
            int j = i;
            g.GetComponent<Button>().onClick.AddListener(delegate {
                tank.inventory[j].Use(tank);
                if (tank.inventory[j] is Clothes)
                    tank.mustUse[(tank.inventory[j] as Clothes).module_type] = j;
                cntr.lSel_upd();
            });
            Button[] bts = g.GetComponentsInChildren<Button>();
            foreach (var k in bts)
                if (k.name == "aboutB")
                {
                    // Exact type check. Only items whose runtime type is Clothes keep the about
                    // button; every other item has that Button component destroyed.
                    if (tank.inventory[j].GetType() != typeof(Clothes))
                    {
                        Object.Destroy(k);
                        break;
                    }
                    k.onClick.AddListener(delegate
                    {
                        armorMenu.Upd(tank.inventory[j] as Clothes);
                    });
                }
            Image[] imgs = g.GetComponentsInChildren<Image>();
            foreach (var k in imgs)
            {
                switch ((tank.inventory[j] as Clothes)?.module_type)
                {
                    case Module_Type.BODY:
                        if (k.name == "body_i")
                            k.color = item_use(i, tank) ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0.2f);
                        break;
                    case Module_Type.TOWER:
                        if (k.name == "tower_i")
                            k.color = item_use(i, tank) ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0.2f);
                        break;
                    case Module_Type.BARREL:
                        if (k.name == "barrel_i")
                            k.color = item_use(i, tank) ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0.2f);
                        break;
                }
            }

        }
    }

    /// <summary>
    /// True when slot i appears in any of the first three mustUse entries. For example, mustUse
    /// starting {4, 0, 2} marks slots 4, 0 and 2 as in use.
    /// </summary>
    static bool item_use(int i, Tank t)
    {

        if (t.mustUse[0] == i) return true;
        if (t.mustUse[1] == i) return true;
        if (t.mustUse[2] == i) return true;

        return false;
    }

    static Object inventory_element = null;
    public static Object get_inventory_element {
        get
        {

            // Loads the prefab once from Resources, then reuses it.
            inventory_element = inventory_element ?? Resources.Load("UI/invEl");
            return inventory_element;
        }
    }
}
