/*
 * Maps an element to damage effects in two ways. Load reads ids from Effects and hands them to
 * EffectDamagePool. startApply instantiates the matching Source's prefabs under
 * ClientManager.EffectRoot, plays its sound and then destroys this loader object.
 */
using UnityEngine;

public class EffectDamageLoader : MonoBehaviour
{
	public GameObject Load(int damageEfxId, Vector3 position, Quaternion rotation,bool playSFX,bool criticalFlag,Element.types element)
	{
		// Effects holds two slots per element value: element*2 for the normal effect and
		// element*2+1 for the critical overlay, with -1 meaning none, so element 3 uses slots 6
		// and 7. On a critical hit both effects play, but only the normal one is returned, or null
		// when its slot is -1.
		if(criticalFlag)
			if(Effects[(int)(element)*2+1]>-1)
				EffectDamagePool.Load(Effects[(int)(element)*2+1],position,rotation,playSFX);
		if(Effects[(int)(element)*2]>-1)
			return EffectDamagePool.Load(Effects[(int)(element)*2],position,rotation,playSFX);
		return null;
	}
	[System.Serializable]
	public class Source{
		public GameObject baseEffect;
		public GameObject mixCritical;
		public AudioClip baseSFX;
		public AudioClip criticalSFX;
	}
	public Source PhysicalEffect;
	public Source SpiritualEffect;
	public Source ThunderEffect;
	public Source WaterEffect;
	public Source FireEffect;
	public Source EarthEffect;
	public Source WindEffect;
	public Source WoodEffect;
	public Source PoisonEffect;
	public Source LightEffect;
	public Source DarkEffect;
	public Source NoneEffect;
	public string Label=string.Empty;
	public int[] Effects
		=new int[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1};
	/// <summary>
	/// These four wrappers fix the playSFX and criticalFlag combinations passed to startApply.
	/// </summary>
	private void startNormal(Element.types elementType)
	{
		startApply(elementType,false,false);
	}
	private void startCritical(Element.types elementType)
	{
		startApply(elementType,false,true);
	}
	private void startNormalSFX(Element.types elementType)
	{
		startApply(elementType,true,false);
	}
	private void startCriticalSFX(Element.types elementType)
	{
		startApply(elementType,true,true);
	}
	private void startApply(Element.types elementType,bool playSFX,bool criticalFlag)
	{
		// An element with no matching case keeps this empty Source, so it uses the Physical base
		// effect and passes a null clip to launchSFX.
		Source source = new Source();
		switch(elementType)
		{
		case Element.types.Physical:
			source=PhysicalEffect;
			break;
		case Element.types.Spiritual:
			source=SpiritualEffect;
			break;
		case Element.types.Thunder:
			source=ThunderEffect;
			break;
		case Element.types.Water:
			source=WaterEffect;
			break;
		case Element.types.Fire:
			source=FireEffect;
			break;
		case Element.types.Earth:
			source=EarthEffect;
			break;
		case Element.types.Wind:
			source=WindEffect;
			break;
		case Element.types.Wood:
			source=WoodEffect;
			break;
		case Element.types.Poison:
			source=PoisonEffect;
			break;
		case Element.types.Light:
			source=LightEffect;
			break;
		case Element.types.Dark:
			source=DarkEffect;
			break;
		case Element.types.None:
			source=NoneEffect;
			break;
		}
		// Effects face this object's forward. If the element has no base prefab, the Physical one
		// is used, but the overlay and sounds still come from the element's own Source.
		if(source.baseEffect!=null)
			(Instantiate(source.baseEffect,transform.position,Quaternion.LookRotation(transform.forward,Vector3.up))as GameObject).transform.parent = ClientManager.EffectRoot;
		else if(PhysicalEffect.baseEffect!=null)
			(Instantiate(PhysicalEffect.baseEffect,transform.position,Quaternion.LookRotation(transform.forward,Vector3.up))as GameObject).transform.parent = ClientManager.EffectRoot;
		if(criticalFlag&&source.mixCritical != null)
			(Instantiate(source.mixCritical,transform.position,Quaternion.LookRotation(transform.forward,Vector3.up))as GameObject).transform.parent = ClientManager.EffectRoot;
		if(playSFX)
		{
			// A missing critical clip falls back to the base clip.
			if(criticalFlag)
			{
				if(source.criticalSFX!=null)
					AudioSFXLaunch.launchSFX(transform.position,source.criticalSFX,1,true);
				else
					AudioSFXLaunch.launchSFX(transform.position,source.baseSFX,1,true);
			}
			else
				AudioSFXLaunch.launchSFX(transform.position,source.baseSFX,1,true);
		}
		// The loader removes itself 0.24 s after spawning; the effects survive because they were
		// reparented to EffectRoot.
		Destroy(this.gameObject,0.24f);
	}
}
