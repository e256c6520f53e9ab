/*
 * Lets the player twist gaika by dragging over it. Start puts gaika under a new pivot aligned with
 * bolt. Each frame, a raycast from the cursor records the grab point on an object tagged gaika.
 * Horizontal mouse movement, weighted by the grab point's local z offset, then turns gaika about
 * the pivot's Y axis, clamped between 0 and 70 degrees.
 */
using UnityEngine;

public class U : MonoBehaviour {

    public Transform gaika;
    public Transform bolt;
    Transform pointer;
    Transform gaikaP;
    Camera cam;
    float angleNow = 0;

    void Start()
    {
        cam = Camera.main;
        GameObject g = new GameObject("GAIKA_LOCAL");
        g.transform.position = gaika.position;
        g.transform.rotation = bolt.transform.rotation;
        gaikaP = g.transform;
        // Reparenting keeps gaika's world position, and zeroing its local rotation then aligns it
        // with bolt.
        gaika.SetParent(g.transform,true);
        gaika.localRotation = Quaternion.Euler(0, 0, 0);

        GameObject gg = new GameObject("GAIKA_LOCAL_POINTER");
        gg.transform.position = gaika.position;
        gg.transform.rotation = bolt.transform.rotation;
        gg.transform.SetParent(g.transform,false);
        pointer = gg.transform;
    }


    Vector3 mouseWAcc { get {
            return new Vector3(Input.GetAxis("Mouse X"),0, Input.GetAxis("Mouse Y")); } }

    float angle;
    float dAngle { get {

            // Eases toward 4.5 × mouse X × grab offset z, so inputs of 1 and 0.5 give a target
            // step of 2.25 degrees. The angle only advances while touched, because rotate reads it
            // only then.
            angle = Mathf.Lerp(angle,4.5f * mouseWAcc.x * localV1.z,5f * Time.deltaTime);
           return  angle; } }


    private void Update()
    {
        touch();

        rotate();
    }


    Vector3 localV1;

    bool touched = false;

    void touch()
    {
        touched = false;
        if (!Input.GetMouseButton(0)) return;
        RaycastHit hit;
        Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity);
        if (hit.collider == null) return;
        if (hit.collider.tag != "gaika") return;
        touched = true;
         pointer.position = hit.point;
        localV1 = pointer.localPosition - gaika.localPosition;
  
    }

    void rotate()
    {

        if (!touched) return;
        angleNow += dAngle;
        angleNow = angleNow > 70 ? 70 : (angleNow < 0 ? 0 : angleNow);
        {
            gaika.localRotation = Quaternion.Euler(0, angleNow, 0);

        }




    }


}
