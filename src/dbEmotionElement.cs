/*
 * Asset describing one emotion: its type, an optional face texture swap, a weapon attachment, an
 * effect object, and pre and loop animation clips.
 */
using UnityEngine;

public class dbEmotionElement:ScriptableObject{
	public Emotion.Types type;
	public bool changeFace;
	public Texture faceTexture;
	public ChaCustom.weaponAttachTypes weaponAttachType;
	public GameObject efxObj;
	public Emotion.Modes animationMode;
	public AnimationClip preAnimation;
	public AnimationClip loopAnimation;
	public bool faceToCamera;
}
