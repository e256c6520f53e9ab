/*
 * Asset holding a colour array whose name marks it for lookup by rarity.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RareArchive", menuName = "Rare Archive")]
public class RARE_ARCHIVE : ScriptableObject
{
  public Color[] col_byRare;
}
