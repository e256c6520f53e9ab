/*
 * Asset holding name pools for rarity tiers 0 to 3, plus weight and module string arrays;
 * get_randomByRare picks one entry from the chosen tier uniformly at random.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NameArchive", menuName = "Name Archive")]
public class NAME_ARCHIVE : ScriptableObject
{
  public string[] rare_0;
  public string[] rare_1;
  public string[] rare_2;
  public string[] rare_3;
  public string[] weight;
  public string[] module;

  public string get_randomByRare(int rare)
  {
    // Random.Range with int bounds excludes the upper bound, so every index drawn is inside the
    // pool. Rarities outside 0 to 3 return a fixed string.
    switch (rare)
    {
      case 0: return rare_0[Random.Range(0, rare_0.Length)];
      case 1: return rare_1[Random.Range(0, rare_1.Length)];
      case 2: return rare_2[Random.Range(0, rare_2.Length)];
      case 3: return rare_3[Random.Range(0, rare_3.Length)];
      default: return "DEVELOPER";
    }
  }
}
