/*
 * Sealed concrete type over SkillSystem.srObject, adding no members.
 */
using UnityEngine;

public sealed class SkillRootObject : SkillSystem.srObject
{
}
