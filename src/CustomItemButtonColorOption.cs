/*
 * Color swatch button that tints its image and reports colorId when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomItemButtonColorOption : MonoBehaviour {
    public int colorId;
    public Image image;

    public void Initialize(Color _color) {
        // Skips tinting when no image is assigned.
        if (image != null)
            image.color = _color;
    }

    public void OnClick() {
        CharacterCustomItemsManager._main.LoadCustomItemElementOption(colorId);
    }
}
