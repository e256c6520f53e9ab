/*
 * Forwards the menu's play action to LevelsLogic.LoadMain.
 */
using UnityEngine;

public class mainmenulogic : MonoBehaviour {

    public void play()
    {
        LevelsLogic.LoadMain();
    }


}
