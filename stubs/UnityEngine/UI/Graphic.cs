// Stand-in for the Unity engine: UnityEngine.UI graphics as data-holding widgets (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		// Unset, a graphic draws with the one default UI material, shared by every graphic.
		static Material defaultMaterial;
		Material m_Material;
		public Material material
		{
			get { return this.m_Material != null ? this.m_Material : (defaultMaterial != null ? defaultMaterial : (defaultMaterial = new Material(new Shader()))); }
			set { this.m_Material = value; }
		}
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return this.transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}
}
