/*
 * Builds an NPC's model under this object from the template for NpcDirector's npcId and links it
 * back into that director. CreateNpc spawns the model far off at (1024,-1024,0), links
 * NpcAnimation both ways, gives each renderer its own copy of the template materials, copies
 * timing and look-at settings, then starts setReady. setReady waits a quarter second and, if the
 * model is still near the spawn point, places it at this object's origin, plays an appear effect
 * and starts the repeating Relax call before marking the director ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NpcCustom : MonoBehaviour
{	
	private NpcDirector npcDirector;
	[HideInInspector] public GameObject npcObj;
	[HideInInspector] public Renderer[] npcRenderer;
	public Material[] npcMaterial;
	
	private void Awake ()
	{
		// Fetched here so CreateNpc can read npcId and write back into the director.
		npcDirector = GetComponent( typeof(NpcDirector) ) as NpcDirector;
	}
	
	public void CreateNpc ()
	{
		npcObj = Instantiate( Client.getNPCTemplate(npcDirector.npcId), new Vector3(1024,-1024,0), Quaternion.identity ) as GameObject;
		npcObj.transform.parent = transform;
		npcObj.transform.localRotation = Quaternion.identity;
		var setupNpcData = npcObj.transform.GetComponent(typeof(PreSetupNPC)) as PreSetupNPC;

		// Templates flagged noneModelNPC skip all setup below, including setReady, so isReady is
		// not set for them.
		if (!setupNpcData.noneModelNPC) {
			// animation settings
			var npcAnimation = npcObj.transform.GetComponent( typeof(NpcAnimation) ) as NpcAnimation;
			npcAnimation.npcDirector = npcDirector;
			npcDirector.npcAnimation = npcAnimation;
			transform.SendMessage( "getNpcAnimation", npcAnimation, SendMessageOptions.DontRequireReceiver );
			npcAnimation.TalkAmount = setupNpcData.TalkAnimCount;
			npcAnimation.RelaxAmount = setupNpcData.RelaxAnimCount;
			
			// material settings
			npcRenderer = setupNpcData.Renderer;
			var materialList = new List<Material>();
			if (setupNpcData.Material != null && setupNpcData.Material.Length > 0) {
				for (var i=0; i<setupNpcData.Material.Length; i++) {
					// Each template material is copied, so later changes to one NPC's material
					// leave the shared asset and other NPCs untouched.
					materialList.Add( new Material(setupNpcData.Material[i]) );
				}
				npcMaterial = materialList.ToArray();
			}
			else {
				Debug.LogWarning("no material");
			}
			// Renderer i receives material i; the loop runs over the renderer count, so
			// npcMaterial needs at least that many entries.
			for (var i=0; i<setupNpcData.Renderer.Length; i++) {
				npcRenderer[i].material = npcMaterial[i];
			}
			
			npcDirector.TalkTime = setupNpcData.TalkTime;
			npcDirector.RelaxTime = setupNpcData.RelaxTime;
			npcDirector.reactLookAt_Enabled = setupNpcData.lookAtPlayer;
			if (npcDirector.reactLookAt_Enabled) {
				var allTransform = setupNpcData.transform.GetComponentsInChildren<Transform>();
				var findBoneFlag = false;
				for (var i=0; i<allTransform.Length; i++) {
					// Searches the whole model hierarchy for a bone named B_Head; if none is
					// found, look-at is switched off below.
					if (allTransform[i].name == "B_Head") {
						npcDirector.reactLookAt_NodeHead = allTransform[i];
						findBoneFlag = true;
						break;
					}
				}
				npcDirector.reactLookAt_Enabled = findBoneFlag;
			}
			npcDirector.Name = Client.getNPCLocalizeData(npcDirector.UniqueId)["name"].ToString();
			StartCoroutine(setReady());
		}
	}
	
	IEnumerator setReady ()
	{
		npcDirector.isIdel = true;
		npcDirector.npcAnimation.actIdle();
		yield return new WaitForSeconds(0.25f);
		// Only a model still within 2 units of the far-off spawn point is moved to the origin and
		// given the appear effect and Relax timer.
		if (Vector3.Distance(new Vector3(1024,-1024,0), npcObj.transform.position) <= 2) {
			
			npcObj.transform.localPosition = Vector3.zero;
			
			var efxObj = Instantiate( Resources.Load("Efx/Appear/Prefabs/objEfxAppear_ChaField") as GameObject, transform.position, Quaternion.identity ) as GameObject;
			efxObj.transform.parent = ClientManager.EffectRoot;
			
			// Relax first runs after RelaxTime seconds and then repeats every RelaxTime seconds, 5
			// by default.
			npcDirector.InvokeRepeating( "Relax", npcDirector.RelaxTime, npcDirector.RelaxTime );
		}
		npcDirector.isReady = true;
	}
}
