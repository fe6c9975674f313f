// The start program that stands in for the engine's player: the assets of the asset bundles (the
// characters' templates, parts, hair and weapons, the monsters) as the code reads them. No bundle
// exists, so each is built here from its name, with the game's set-up component wired like a
// prefab and the children the code looks up by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class Content
	{
		// The bones a character template names for the code (weapon, carry and head nodes).
		static readonly string[] characterBones = new string[] { "B_Spine2", "B_Head", "B_R_Weapon", "B_L_Weapon" };

		// The clips the code plays in a battle, which a model lists with their motion curves.
		static readonly string[] characterClips = new string[]
		{
			"ActIdle", "ActRelax0", "ActRelax1", "ActRelax2", "ActRelax3", "MoveRunMax", "MoveSprint", "MoveBreak", "MoveFloat",
			"JumpDownMax", "JumpLand", "ActDodge", "ActBlockGround", "ActBlockAir", "ActHurtGround", "ActHurtAir",
			"ActBounceForward", "ActBounceBackward", "ActBounceForwardEnd", "ActBounceBackwardEnd", "ActFallForward",
			"ActFallBackward", "ActAwakeForward", "ActAwakeBackward", "ActMercDashForward", "ActMercDashBackward",
			"MissionComplete1", "MissionComplete2"
		};
		static readonly string[] monsterClips = new string[]
		{
			"ActIdle", "Ambush", "MoveRunMin", "MoveRunMax", "Turn_L", "Turn_R", "JumpStart", "JumpUp", "JumpMid", "JumpDown",
			"JumpLand", "ActHurtGround", "ActHurtGround_L", "ActHurtGround_R", "ActHurtAir", "ActBounceForward",
			"ActBounceBack", "ActFallForward", "ActFallBack", "ActFallLoop", "ActAwakeForward", "ActAwakeBack", "ActDead"
		};

		// Effect prefabs of the Resources folder whose components or children the code reads:
		// path (or the start of one) -> the components of the root, or a child named by "/name".
		static readonly KeyValuePair<string, object[]>[] effects = new KeyValuePair<string, object[]>[]
		{
			Effect("Efx/Defeat/objEfx_MonsterDefeatGold", typeof(EffectMonsterDefeat)),
			Effect("Efx/Damage/Loader/objDamageLoader_", typeof(EffectDamageLoader)),
			Effect("Efx/AbnormalState/Prefabs/objEfxAbn_", typeof(EffectAbnormalState)),
			Effect("Efx/Skill/Character/Shared/Prefabs/objEfxSkill_S_XceedBG_", "/BG", typeof(MeshRenderer))
		};

		static Func<string, Type, UnityEngine.Object> blankResource;
		static Func<string, string, Type, UnityEngine.Object> blankBundleAsset;

		public static void Register()
		{
			blankResource = EngineHost.MissingResource;
			blankBundleAsset = EngineHost.BundleAsset;
			EngineHost.MissingResource = MissingResource;
			EngineHost.BundleAsset = BundleAsset;
		}

		static KeyValuePair<string, object[]> Effect(string path, params object[] parts)
		{
			return new KeyValuePair<string, object[]>(path, parts);
		}

		// A missing effect prefab the code reads is built like a prefab; a skill graph (a SkillSystem
		// asset, its name starting with "sys") is a blank one; the rest is the engine's blank.
		static UnityEngine.Object MissingResource(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(SkillSystem) || (type == null && name.StartsWith("sys", StringComparison.Ordinal)))
			{
				SkillSystem skill = ScriptableObject.CreateInstance<SkillSystem>();
				skill.name = name;
				Wiring.FillValues(skill);
				return skill;
			}
			if (type == null || type == typeof(GameObject))
			{
				foreach (KeyValuePair<string, object[]> effect in effects)
				{
					if (path.StartsWith(effect.Key, StringComparison.Ordinal))
					{
						object[] parts = effect.Value;
						EngineHost.RegisterPrefab(path, delegate(GameObject root)
						{
							GameObject holder = root;
							foreach (object part in parts)
							{
								if (part is string)
								{
									holder = Child(root, ((string)part).Substring(1));
								}
								else
								{
									holder.AddComponent((Type)part);
								}
							}
							Wiring.Wire(root);
						});
						return Resources.Load(path, typeof(GameObject));
					}
				}
			}
			return blankResource(path, type);
		}

		static UnityEngine.Object BundleAsset(string bundleName, string assetName, Type type)
		{
			if (type == typeof(GameObject))
			{
				string path = bundleName + "/" + assetName;
				EngineHost.RegisterPrefab(path, delegate(GameObject root)
				{
					BuildPrefab(bundleName, assetName, root);
				});
				return Resources.Load<GameObject>(path);
			}
			UnityEngine.Object asset = blankBundleAsset(bundleName, assetName, type);
			if (asset is ScriptableObject)
			{
				Wiring.FillValues(asset);
			}
			return asset;
		}

		static void BuildPrefab(string bundleName, string assetName, GameObject root)
		{
			if (assetName.EndsWith("_WeaponAttach", StringComparison.Ordinal))
			{
				// The carry nodes on the back.
				Child(root, "W_R_Attach");
				Child(root, "W_L_Attach");
			}
			else if (assetName.StartsWith("objWpn", StringComparison.Ordinal))
			{
				PreSetupWeapon weapon = root.AddComponent<PreSetupWeapon>();
				Wiring.Wire(root);
				// The trail runs between the two tips of each blade.
				foreach (GameObject blade in new GameObject[] { weapon.rightWeapon, weapon.leftWeapon })
				{
					Child(blade, "T_A");
					Child(blade, "T_B");
				}
			}
			else if (assetName.StartsWith("objEqm", StringComparison.Ordinal) || assetName.Contains("_Nkd"))
			{
				// A body part: its skinned mesh and the textures for the part of the body it covers.
				PreSetupEquipment equipment = root.AddComponent<PreSetupEquipment>();
				equipment.part = assetName.EndsWith("_NkdHead", StringComparison.Ordinal) ? DataBaseCharacter.parts.Head : DataBaseCharacter.parts.Body;
				SkinnedMesh(Child(root, "Mesh"));
				Wiring.Wire(root);
			}
			else if (assetName.Contains("_Hair"))
			{
				root.AddComponent<PreSetupHair>();
				Wiring.Wire(root);
				SkinnedMesh(root.GetComponent<PreSetupHair>().hairRenderer.gameObject);
			}
			else if (assetName.StartsWith("objMon", StringComparison.Ordinal))
			{
				// A monster's model: animated, with its set-up; this one carries no core.
				root.AddComponent<Animation>();
				root.AddComponent<MonAnimation>();
				PreSetupMonster monster = root.AddComponent<PreSetupMonster>();
				Wiring.Wire(root);
				monster.objCore = null;
				monster.AnimationName = monsterClips;
				monster.AnimationMontionCurve = Curves(monsterClips.Length);
				SkinnedMesh(monster.Renderer.gameObject);
			}
			else if (bundleName.StartsWith("asb_cha", StringComparison.Ordinal))
			{
				// A class template: the animated body with its bones and the two part renderers.
				root.AddComponent<Animation>();
				root.AddComponent<ChaAnimation>();
				PreSetupCharacter character = root.AddComponent<PreSetupCharacter>();
				Wiring.Wire(root);
				Transform skeleton = Child(root, "Bones").transform;
				character.bones = new Transform[characterBones.Length];
				for (int i = 0; i < characterBones.Length; i++)
				{
					character.bones[i] = Child(skeleton.gameObject, characterBones[i]).transform;
				}
				foreach (SkinnedMeshRenderer part in character.partsRenderer)
				{
					SkinnedMesh(part.gameObject);
				}
				SkinnedMesh(character.combineRenderer.gameObject);
				character.animationName = characterClips;
				character.animationMontionCurve = Curves(characterClips.Length);
			}
			else
			{
				Wiring.Wire(root);
			}
		}

		// Blank motion curves: no turn, move or damage switch at any time.
		static UnitMotionCurve[] Curves(int count)
		{
			UnitMotionCurve[] curves = new UnitMotionCurve[count];
			for (int i = 0; i < count; i++)
			{
				curves[i] = new UnitMotionCurve();
				Wiring.FillValues(curves[i]);
			}
			return curves;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}

		// A skinned mesh renderer with a blank mesh and no bones.
		static void SkinnedMesh(GameObject go)
		{
			SkinnedMeshRenderer renderer = go.GetComponent<SkinnedMeshRenderer>() ?? go.AddComponent<SkinnedMeshRenderer>();
			if (renderer.sharedMesh == null)
			{
				renderer.sharedMesh = (Mesh)Wiring.Blank(typeof(Mesh), go.name);
			}
			if (renderer.bones == null)
			{
				renderer.bones = new Transform[0];
			}
		}
	}
}
