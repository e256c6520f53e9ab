/*
 * Map settings asset: sprite variants, named map themes that each carry a colour gradient, and a
 * start index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MapPREF",menuName = "Map prefs.")]
public class MapCompiler_PREF : ScriptableObject
{
  public Sprite[] map_types;
  public MapIdentity[] maps;
  public int map_start;

  [System.Serializable]
  public class MapIdentity
  {
    public string Name;
    public Gradient color_specter;
  }
}
