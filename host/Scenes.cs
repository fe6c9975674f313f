// The start program that stands in for the engine's player: the scenes and prefabs the game loads,
// with the objects and the game's components they hold (no scene or prefab file exists).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public const string CharacterPrefab = "Units/Prefabs/objCharacterController";
		public const string MonsterPrefab = "Units/Prefabs/objMonsterController";
		// The shop panel the select screen, the lobby and the battle HUD instantiate from a field.
		public const string ShopPrefab = "GUI/Prefabs/objUIShop";

		static readonly string[] battleScenes = new string[]
		{
			"scn104_Mission", "scn108_Mission", "scn109_Mission", "scn112_Mission", "scn120_Mission",
			"scn128_Mission", "scn131_Mission", "scn132_Mission", "scn136_Mission", "scn140_Mission"
		};

		public static void Register()
		{
			EngineHost.RegisterPrefab("System/objProcessManager", delegate(GameObject root)
			{
				Prefab(root, typeof(NetworkManager), typeof(ClientManager), typeof(DataManager), typeof(StoreManager),
					typeof(AdsManager), typeof(BGMControl), typeof(GoogleAnalyticsV4));
				// The ad network's game IDs the scene holds: placeholders, as no ad network is reached.
				AdsManager ads = root.GetComponent<AdsManager>();
				ads.unityAds_Android_GameID = ads.unityAds_iOS_GameID = "0000000";
			});
			EngineHost.RegisterPrefab("GUI/Prefabs/objUIPlay", delegate(GameObject root)
			{
				Prefab(Canvas(root), typeof(UIPlay));
			});
			EngineHost.RegisterPrefab("GUI/Prefabs/objUIGroup_Notice", delegate(GameObject root)
			{
				Prefab(Panel(root), typeof(UINotice));
			});
			EngineHost.RegisterPrefab(ShopPrefab, delegate(GameObject root)
			{
				Prefab(Panel(root), typeof(UIShop));
				// Each product list shows five rows (125 high, 5 apart) at a time.
				foreach (UIScrollArea list in root.GetComponent<UIShop>().shopScrollArea)
				{
					list.viewRect.sizeDelta = new Vector2(list.viewRect.sizeDelta.x, 650f);
				}
			});
			EngineHost.RegisterPrefab("GUI/Efx/Prefabs/objGUIEfx_Damage", delegate(GameObject root)
			{
				Prefab(root, typeof(DamageRenderer));
			});
			// The animated model (ChaAnimation, MonAnimation) comes from the unit's bundle.
			EngineHost.RegisterPrefab(CharacterPrefab, delegate(GameObject root)
			{
				Prefab(root, typeof(CharacterController), typeof(ChaDirector), typeof(ChaCustom), typeof(ChaEffect));
			});
			EngineHost.RegisterPrefab(MonsterPrefab, delegate(GameObject root)
			{
				Prefab(root, typeof(CharacterController), typeof(MonDirector), typeof(MonCustom), typeof(MonStats), typeof(MonEffect),
					typeof(MonDamageControl), typeof(MonAI));
			});

			EngineHost.RegisterScene("scn000_Initialize", delegate
			{
				Scene(Root("Canvas", true, typeof(Canvas), typeof(UIInitialize), typeof(UICharacterManager)),
					Root("SceneLobbyControl", false, typeof(SceneLobbyControl)),
					MainCamera(false));
			});
			EngineHost.RegisterScene("scn001_Loading", delegate
			{
				Scene(Root("Canvas", true, typeof(Canvas), typeof(UILoading)), MainCamera(false));
			});
			EngineHost.RegisterScene("scn003_Lobby", delegate
			{
				GameObject canvas = Root("Canvas", true, typeof(Canvas), typeof(UILobby), typeof(UICustomize));
				Scene(canvas, Root("Pathfinder", false, typeof(Pathfinder)), MainCamera(true));
				// The mail lists and the friend and guild member lists show six rows (80 high, 5
				// apart) at a time.
				UICustomize customize = canvas.GetComponent<UICustomize>();
				foreach (UIScrollArea[] lists in new UIScrollArea[][] { customize.mailScrollArea, customize.groupScrollArea })
				{
					foreach (UIScrollArea list in lists)
					{
						list.viewRect.sizeDelta = new Vector2(list.viewRect.sizeDelta.x, 510f);
					}
				}
			});
			foreach (string name in battleScenes)
			{
				EngineHost.RegisterScene(name, delegate
				{
					Scene(MainCamera(true));
				});
			}
		}

		// A prefab's root holds the components; the wiring fills their fields with its children.
		static void Prefab(GameObject root, params Type[] components)
		{
			foreach (Type t in components)
			{
				root.AddComponent(t);
			}
			Wiring.Wire(root);
		}

		static GameObject Canvas(GameObject root)
		{
			root.AddComponent<RectTransform>();
			root.AddComponent<Canvas>();
			return root;
		}

		static GameObject Panel(GameObject root)
		{
			root.AddComponent<RectTransform>();
			return root;
		}

		// A scene object is built inactive, so that no script wakes before the scene is wired.
		public static GameObject Root(string name, bool ui, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (ui)
			{
				go.AddComponent<RectTransform>();
			}
			foreach (Type t in components)
			{
				go.AddComponent(t);
			}
			return go;
		}

		// Every scene has its camera; the lobby and battle ones carry the game's camera control,
		// which is moved by the rig it sits under.
		static GameObject MainCamera(bool control)
		{
			GameObject rig = Root("Camera", false);
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.SetParent(rig.transform);
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();
			if (control)
			{
				camera.AddComponent<CameraControl>();
			}
			return rig;
		}

		public static void Scene(params GameObject[] roots)
		{
			Wiring.Wire(roots);
			foreach (GameObject root in roots)
			{
				root.SetActive(true);
			}
		}
	}
}
