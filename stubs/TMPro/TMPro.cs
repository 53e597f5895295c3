// Stand-in for TextMeshPro (TMPro, not the real library): text components that keep their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = "";
		public virtual string text { get => m_text; set => m_text = value ?? ""; }
		public float fontSize = 36f;
		public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }
}
