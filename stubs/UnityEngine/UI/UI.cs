// Stands in for UnityEngine.UI's Graphic, Text and Image: hold what is set; a Text prints like a TextMesh.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;

		internal override void Added() => gameObject.MakeRect();
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		string _text = "";

		public string text
		{
			get { return _text; }
			set { _text = Shown.Set(this, _text, value); }
		}
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}
}
