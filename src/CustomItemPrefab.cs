/*
 * Serializable data listing the sprite and tint choices for one custom item.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomItemPrefab : MonoBehaviour {
    public CustomItemOption[] options;

    [System.Serializable]
    public class CustomItemOption {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
