/*
 * Runs the active lifetime of one pooled instance. setActiveMember activates the object, plays the
 * collected animations, plays or silences its audio according to playSFX, and schedules
 * setInactiveMember after activeTime; setInactiveMember stops everything and returns the object to
 * myPool. ObjectPoolSaveChild, when destroyed, restores the recorded enabled flags of behaviours
 * that are still direct children. It also moves pooled children that are still directly under it
 * to ClientManager.EffectRoot after deactivating them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolMember : MonoBehaviour {

	public ObjectPool myPool;
	/// <summary>
	/// sleep makes setInactive do its work once per activation; setActiveMember clears it.
	/// </summary>
	private bool sleep;
	
	public List<Animation> animations = new List<Animation>();
	public List<Renderer> renderers = new List<Renderer>();
	public List<AudioSource> audios = new List<AudioSource>();
	public List<ParticleSystem> particles = new List<ParticleSystem>();

	public void setActiveMember(float activeTime, bool playSFX) {
		this.gameObject.SetActive(true);

		for(int i = 0; i < animations.Count; i ++){
			animations[i].Play();
		}

		for(int i = 0; i < audios.Count; i ++){
			if(playSFX){
				// A source that has an EffectSoundControl is left to that component, which is
				// enabled here; any other source is unmuted, set to full volume and played.
				if(audios[i].GetComponent<EffectSoundControl>()){
					if(!audios[i].GetComponent<EffectSoundControl>().enabled){
						audios[i].GetComponent<EffectSoundControl>().enabled = true;
					}
				} else {
					audios[i].mute = false;
					audios[i].volume = 1f;
					audios[i].Play();
				}
			} else {
				// Silencing a source disables its control, mutes it, sets its volume to zero and
				// stops it, so a later playSFX call must turn it back on.
				if(audios[i].GetComponent<EffectSoundControl>()){
					audios[i].GetComponent<EffectSoundControl>().enabled = false;
				}

				audios[i].mute = true;
				audios[i].volume = 0f;
				audios[i].Stop();
			}
		}
		
		sleep = false;
		
		// The callback is invoked by name after activeTime seconds of scaled time.
		Invoke("setInactiveMember", activeTime);
	}
	
	public void setInactiveMember() {
		this.setInactive();
		// This relies on myPool, which the pool sets when it creates the instance.
		myPool.ReturnObj(this.gameObject);
	}

	public void setInactive(){
		if(!sleep){
			for(int i = 0; i < animations.Count; i ++){
				animations[i].Stop();
			}

			for(int i = 0; i < audios.Count; i ++){
				audios[i].Stop();
			}

			for(int i = 0; i < particles.Count; i ++){
				// Only live particle systems are stopped and cleared, so old particles do not show
				// when the object is next used.
				if(particles[i].IsAlive()){
					particles[i].Stop();
					particles[i].Clear();
				}
			}
			
			this.gameObject.SetActive(false);
			sleep = true;
		}
	}

	[ContextMenu("Setup")]
	public void setup(){
		// GetComponentsInChildren includes the root object itself and, in this overload, leaves
		// out inactive children.
		Transform[] childrens = GetComponentsInChildren<Transform>();
		
		renderers = new List<Renderer>();
		audios = new List<AudioSource>();
		particles = new List<ParticleSystem>();
		
		for(int i = 0; i < childrens.Length; i ++){
			if(childrens[i].GetComponent<Animation>()){
				animations.Add(childrens[i].GetComponent<Animation>());
			}
			
			if(childrens[i].GetComponent<Renderer>()){
				renderers.Add(childrens[i].GetComponent<Renderer>());
			}
			
			if(childrens[i].GetComponent<AudioSource>()){
				audios.Add(childrens[i].GetComponent<AudioSource>());
			}
			
			if(childrens[i].GetComponent<ParticleSystem>()){
				particles.Add(childrens[i].GetComponent<ParticleSystem>());
			}
		}
	}
} // class

public class ObjectPoolSaveChild : MonoBehaviour{
	
	public List<ObjectPoolMember> Child = new List<ObjectPoolMember>();

	public Dictionary<Behaviour, bool> ChildBehavEnabled = new Dictionary<Behaviour, bool>();
	public void OnDestroy(){
		// The lambda drops entries whose behaviour is destroyed or whose object is no longer a
		// direct child; the remaining behaviours get back their recorded enabled values.
		ChildBehavEnabled.RemoveAll((k, v) => { return k == null || k.transform.parent != transform; });
		ChildBehavEnabled.ForEach_((KeyValuePair<Behaviour, bool> behav) => {
			if(behav.Key != null)behav.Key.enabled = behav.Value; 

		});
		Child.ForEach((c) => {
			// Only members still directly under this object are moved, and only when
			// ClientManager.EffectRoot exists.
			if(c != null && c.transform.parent == transform && ClientManager.EffectRoot != null){
				c.setInactive();
				c.transform.SetParent(ClientManager.EffectRoot);
			}
		});
	}
}
