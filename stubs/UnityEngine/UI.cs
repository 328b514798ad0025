// Engine stand-in (not Unity): UnityEngine.UI; the components hold their values, nothing is drawn.
namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender, MaxUpdateValue }

	// Not abstract here, so that a placeholder can carry one (InputField.placeholder).
	public class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); } }
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable { }

	public class Toggle : Selectable
	{
		[SerializeField] bool m_IsOn;
		public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";
		public Graphic placeholder;
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Size = 0.2f;
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp(value, 0f, 1f); } }
	}

	// The engine lays the content out here; the stand-in has nothing to lay out.
	public class ScrollRect : MonoBehaviour
	{
		public Scrollbar verticalScrollbar;
		protected virtual void LateUpdate() { }
		public virtual void Rebuild(CanvasUpdate executing) { }
	}
}
