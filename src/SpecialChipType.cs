/*
 * Special chip codes start at 6, so default(SpecialChipType) matches no named member.
 */
using UnityEngine;

public enum SpecialChipType
{
    SCT_Amphora = 6,
    SCT_Bomb = 7
}
