/*
 * Level-up screen where the player edits pending stat points, previews the resulting properties
 * and soul cost, then pays and returns to the main level. dPStat holds the pending increases,
 * which are combined with the tank's pstats through * for display and the level cap. After each
 * edit, change_stat, lSel_upd and upd_cost refresh the views. Apply merges the increases, saves
 * and loads the next scene.
 */
using System.Collections.Generic;
using UnityEngine;
using static tank_structure;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml.Serialization;

public class lvlUp_Controller : MonoBehaviour {
    [System.Serializable]
    public class levelButton
    {
        public string Name;
        public Text t;
        public Text nameT;
        public Button up;
        public Button down;
    }

    public class statWindow
    {
        public Text num;
        public Text name;
    }


    public levelButton[] level_b;
    public Text[] soulText;
    public GameObject TANK;

    public Object lSel;
    public Transform lSelparent;
    public Transform invParent;
    public Transform menuRoll;

    public Color noChange;
    public Color Change;

    PersonalStats dPStat;
    Stats dStat;
    List<statWindow> listSW = new List<statWindow>();

    public static Tank myTank;

    int roll_num = 0;
    int free_level;

    private void Start()
    {
        // Reads free_level before upd_cost uses it. If the file is missing, free_level stays 0.
        load_freeLevel(Application.dataPath + "\\levelControll.save");

        Inventory_Controller.cntr = this;
        myTank = new Tank(TANK, this);
        myTank.mParent.StopAllCoroutines();
        myTank.LoadFromFile(Application.dataPath + "\\player.save");
        myTank.lProperty.UpdateProperty(myTank.stats, myTank.pstats);


        Inventory_Controller.fill_inventory(invParent,myTank);

        for (int i = 0; i < level_b.Length; i++)
        {
            int j = i;
            level_b[i].up.onClick.AddListener(delegate { change_stat(j, true); });
            level_b[i].down.onClick.AddListener(delegate { change_stat(j, false); });
            level_b[i].nameT.text = level_b[i].Name;

        }
        // Creates ten preview rows, which lSel_upd fills later. The rows must exist before
        // change_stat below calls lSel_upd.
        for (int i =0;i<10;i++)
        {
            GameObject g = Object.Instantiate(lSel) as GameObject;
            g.transform.SetParent(lSelparent, false);
            Text[] t = g.GetComponentsInChildren<Text>();
            statWindow ss = new statWindow();
            foreach (var j in t)
                switch (j.name)
                {
                    case "lSname": ss.name = j; break;
                    case "Text": ss.num = j;break;
                }
            listSW.Add(ss);

        }
        // A down step on an untouched stat clamps at 0, so this loop only fills the labels, costs
        // and preview.
        for (int i =0;i<level_b.Length; i++)
        {
            change_stat(i, false);
        }
        upd_cost();
    }
    private void Update()
    {
      
        menuRoll.transform.rotation = Quaternion.Lerp(menuRoll.transform.rotation,Quaternion.Euler(0,0,roll_num * 90),15* Time.deltaTime);
        soulText[0].text = soul_cost + "";
        soulText[1].text = total_cost + " / " +myTank.souls;
    }

    public float soul_cost;
    public float total_cost;
    public void change_stat(int num, bool up)
    {

        // Refuses to raise a stat whose combined level is already 99 or more. Lowering passes this
        // check.
        if ((int)((object[])(dPStat * myTank.pstats)[num])[1] >= 99 && up) return;
        dPStat[num] = (int)((object[])dPStat[num])[1] + (up ? 1 : -1);
        // Pending points are clamped so they never drop below 0.
        dPStat[num] = (int)((object[])dPStat[num])[1] < 0 ? 0 : (int)((object[])dPStat[num])[1];

        level_b[num].t.color = (int)((object[])dPStat[num])[1] > 0 ? Change : noChange;
        level_b[num].t.text = "" + (int)((object[])(dPStat * myTank.pstats)[num])[1] + "";
        upd_cost();
        lSel_upd();

    }

    public void lSel_upd()
    {

       LocalProperty l = new LocalProperty();
        l.UpdateProperty(myTank.stats, dPStat);
       var newStat = l * myTank.lProperty;
        List<object[]> o = newStat.get_values;
        for (int i = 0; i< listSW.Count;i++)
        {
            listSW[i].name.text = (string)o[i][0];
            // Entry 2 is shown ten times larger. The value turns the Change color only when the
            // preview exceeds the current value.
            listSW[i].num.text = string.Format("{0:F2}", (float)o[i][1]*((i==2) ? 10 : 1));
            if ((float)o[i][1] > (float)myTank.lProperty.get_values[i][1])
                listSW[i].num.color = Change;
            else
                listSW[i].num.color = noChange;


        }


        // Also rebuilds the inventory, so the in-use icons update after an item click.
        Inventory_Controller.fill_inventory(invParent,myTank);
    }
    public void menu_roll()
    {
        // roll_num alternates between 0 and 3, so the menu turns between 0 and 270 degrees, and
        // Update eases toward that angle.
        roll_num += 3;
        roll_num = roll_num > 3 ? 0 : roll_num;
    }

    void load_freeLevel(string file)
    {
        if (!File.Exists(file)) return;
        using FileStream f = File.Open(file, FileMode.Open);
        BinaryReader reader = new BinaryReader(f);
        // The first integer in the file is skipped; the second is the free-level count.
        reader.ReadInt32();
        free_level = reader.ReadInt32();
        f.Close();
    }

    public void upd_cost()
    {
        // Cost per level is 50 times the combined level. For example, combined level 12, 3 pending
        // levels and 1 free level give 600 per level and a total of 1200.
        soul_cost = ((dPStat * myTank.pstats).get_Level) * 50;
        int l = dPStat.get_Level;
        total_cost = l > free_level ? (l - free_level) * soul_cost : 0;
        soulText[2].text = $"FREE LEVEL\r\n{(free_level - l >= 0 ? free_level - l : 0)}";
    }

    public void Apply()
    {
        // Without enough souls the click does nothing, and the pending points stay.
        if (myTank.souls < total_cost) return;
        myTank.souls -= total_cost;
        myTank.pstats *= dPStat;
        myTank.SaveToFile(Application.dataPath + "\\player.save");
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("mainLevel");

    }
}
