using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The ball picker's ScrollRect. BallManager reads IsDragging, and moves the drag along with the
/// content when the window of countries shifts.
/// </summary>
public class CustomScrollRect : ScrollRect
{
    public bool IsDragging { get; private set; }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        IsDragging = true;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        IsDragging = false;
    }

    /// <summary>
    /// Called right after content has moved by offset: the drag's start moves by the same offset,
    /// so a drag in progress carries on from the new place instead of pulling the content back.
    /// </summary>
    public void CustomSetHorizontalNormalizedPosition(Vector2 offset)
    {
        m_ContentStartPosition += offset;
    }
}
