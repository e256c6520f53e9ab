/*
 * Component holding one public Tank field and no behavior.
 */
using UnityEngine;
using static tank_structure;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;


public class TankSaver : MonoBehaviour
{
    public Tank TANK;



}
