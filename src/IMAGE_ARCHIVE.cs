/*
 * Asset holding tank sprite sets (body, tower, barrel) and audio clips; Get_FireObject
 * instantiates AudioObject and returns the new object's transform.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ImageArchive", menuName = "Image Archive")]
public class IMAGE_ARCHIVE : ScriptableObject
{
  [System.Serializable]
  public class ModuleTank
  {
    public Sprite Body;
    public Sprite Tower;
    public Sprite Barrel;
  }
  public ModuleTank[] All_Modules;
  /// <summary>
  /// An index at or past the end falls back to the first set: with 3 sets, index 5 returns entry 0.
  /// </summary>
  public ModuleTank this[int index] { get { return All_Modules.Length > index ? All_Modules[index] : All_Modules[0]; } }
  public int Length { get { return All_Modules.Length; } }

  public AudioClip[] clips;
  public Object AudioObject;
  public Transform Get_FireObject()
  {
    return (Instantiate(AudioObject) as GameObject).transform;
  }
}
