/*
 * Sealed concrete type over SkillSystem.sObject, adding no members.
 */
using UnityEngine;

public sealed class SkillObject : SkillSystem.sObject
{
}
