using UnityEngine;
using Parameters;

public class mainmenulogic : MonoBehaviour {

    public void play()
    {
        LeveslLogic.LoadMain();
    }


}
