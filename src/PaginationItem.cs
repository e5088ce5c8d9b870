/*
 * Tints the required Image with SelectedColor or DeselectedColor; Awake fetches the Image, so
 * Select and Deselect must come after it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PaginationItem : MonoBehaviour {

    public Color SelectedColor;
    public Color DeselectedColor;

    private Image _image;

    private void Awake() {
        _image = GetComponent<Image>();
    }

    public void Select() {
        _image.color = SelectedColor;
    }

    public void Deselect() {
        _image.color = DeselectedColor;
    }
}
