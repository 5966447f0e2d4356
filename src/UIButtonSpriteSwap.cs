/*
 * Swaps a UI Image between a normal and a highlighted sprite. Pointer enter and selection show the
 * highlight, while pointer exit and deselection restore the normal sprite. Mouse, keyboard and
 * gamepad navigation therefore give the same feedback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonSpriteSwap : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    ISelectHandler,
    IDeselectHandler
{
    [Header("Sprites")]
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite highlightedSprite;

    private Image image;

    void Awake()
    {
        image = GetComponent<Image>();
        image.sprite = normalSprite;
    }

    // 🖱 Mouse
    public void OnPointerEnter(PointerEventData eventData)
    {
        SetHighlighted(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Moving the pointer away restores the normal sprite even while the button stays selected.
        SetHighlighted(false);
    }

    // 🎮 Mando / teclado
    public void OnSelect(BaseEventData eventData)
    {
        SetHighlighted(true);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        SetHighlighted(false);
    }

    void SetHighlighted(bool value)
    {
        image.sprite = value ? highlightedSprite : normalSprite;
    }
}
