/*
 * Parents a tank's UI bar to the MainCanvas and moves it to the tank's screen position every
 * frame. MakeStart must run before Update, because it sets the camera and the target.
 */
using UnityEngine;
using static UI_structure;


public class AI_TankBar : MonoBehaviour
{
    public BarElement[] bars;
    public Transform buffParent;
    Transform tank;
    Transform me;
    Camera cam;

    public void MakeStart(Transform t)
    {
        cam = Camera.main;
        foreach (var i in bars)
            i.Initiate(this);
        tank = t;
        me = transform;

        me.SetParent(GameObject.FindWithTag("MainCanvas").transform);
        me.localScale = new Vector3(1, 1, 1);
        me.localRotation = Quaternion.Euler(0, 0, 0);
    }

    private void Update()
    {
        me.position = cam.WorldToScreenPoint(tank.position);
    }
}
