/*
 * Death screen that fades its text and image toward opaque white each frame, then returns to the
 * main menu after five seconds.
 */
using UnityEngine;
using UnityEngine.UI;
public class deathScreen : MonoBehaviour
{
    public Image img;
    public Text t;

    // Use this for initialization
    void Start()
    {
        Invoke("load", 5);
    }

    // Update is called once per frame
    void Update()
    {
        t.color = Color.Lerp(t.color, new Color(1, 1, 1, 1), 0.5f * Time.deltaTime);
        img.color = Color.Lerp(img.color, new Color(1, 1, 1, 1), 0.5f * Time.deltaTime);
    }

    void load()
    {
        LevelsLogic.LoadMain();
    }
}
