/*
 * Sprite set asset holding a body texture, blink frames and emotion face textures.
 * getEmotionSprite maps a numeric emotion id to one face texture.
 */
using UnityEngine;

public class dbSpriteData : ScriptableObject {
	public bool locked = false;
	public int id = -1;
	public int heightScale = 160;
	public Texture2D imgBody = null;
	public float imgBody_NormalizeBottomOffset = 0.0f;
	public float imgBody_NormalizeCenterOffset = 0.5f;
	public bool blinkable = false;
	public Texture2D imgEmoNormal_Blink1 = null;
	public Texture2D imgEmoNormal_Blink2 = null;
	public Texture2D imgEmoNormal_Blink3 = null;
	public Texture2D imgEmoCloseEye = null;
	public Texture2D imgEmoNormal = null;
	public Texture2D imgEmoHappy1 = null;
	public Texture2D imgEmoHappy2 = null;
	public Texture2D imgEmoHappy3 = null;
	public Texture2D imgEmoAngry1 = null;
	public Texture2D imgEmoAngry2 = null;
	public Texture2D imgEmoAngry3 = null;
	public Texture2D imgEmoDepressed1 = null;
	public Texture2D imgEmoDepressed2 = null;
	public Texture2D imgEmoDepressed3 = null;
	public Texture2D imgEmoEX_Silent = null;
	public Texture2D imgEmoEX_CrazyHappy = null;
	public Vector2 imgEmo_Position = new Vector2(0.0f ,0.0f);//位置
	
	public Texture2D getEmotionSprite(int emotionId)
	{
		Texture2D img;

		// Ids 0-3, 6-8, 11-13, 31 and 32 have their own faces. Any other id, such as 4, logs a
		// warning and uses the normal face.
		switch (emotionId) {
		case 0:
			img = this.imgEmoNormal;
			break;
		case 1:
			img = this.imgEmoHappy1;
			break;
		case 2:
			img = this.imgEmoHappy2;
			break;
		case 3:
			img = this.imgEmoHappy3;
			break;
		case 6:
			img = this.imgEmoAngry1;
			break;
		case 7:
			img = this.imgEmoAngry2;
			break;
		case 8:
			img = this.imgEmoAngry3;
			break;
		case 11:
			img = this.imgEmoDepressed1;
			break;
		case 12:
			img = this.imgEmoDepressed2;
			break;
		case 13:
			img = this.imgEmoDepressed3;
			break;
		case 31:
			img = this.imgEmoEX_Silent;
			break;
		case 32:
			img = this.imgEmoEX_CrazyHappy;
			break;
		default:
			Debug.LogWarning("Not found sprite emotion "+emotionId+" for sprite set "+this.id+" load normal instead.");
			img = this.imgEmoNormal;
			break;
		}

		// Unity's object bool check is false for a texture that is unassigned or destroyed, so a
		// mapped id without a texture also falls back to the normal face, which can itself be
		// null.
		if(!img){
			Debug.LogWarning("Not found sprite emotion "+emotionId+" for sprite set "+this.id+" load normal instead.");
			img = this.imgEmoNormal;
		}

		return img;
	}
}
