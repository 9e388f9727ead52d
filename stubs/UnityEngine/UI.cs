// Stand-in for the Unity engine's UI components (UnityEngine.UI): they hold what the scripts set;
// nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : MonoBehaviour { public bool interactable = true; }
    public class Button : Selectable { }
    public class InputField : Selectable { public string text = ""; }
    public class Shadow : MonoBehaviour { public Color effectColor; }
    /// <summary>Lays its children out in one row of 300 px cells.</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        void LateUpdate()
        {
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).localPosition = new Vector3(i * 300, 0, 0);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition;
        public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition.x = value; } }
    }
}
