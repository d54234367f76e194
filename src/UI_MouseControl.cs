/*
 * Swaps in the hand cursor, with its hotspot 10 pixels right, while the pointer is over this
 * object's collider, and restores the default cursor when it leaves.
 */
using UnityEngine;

public class UI_MouseControl : MonoBehaviour
{
    public Texture2D cursorArrow;
    public Texture2D cursorHand;
    public CursorMode cursorMode = CursorMode.ForceSoftware;
    public Vector2 hotSpot = Vector2.zero;

    public void OnMouseEnter()
    {
        Vector2 cursorOffset = Vector2.zero;
        cursorOffset.x = 10;
        cursorOffset.y = 0;
        Cursor.SetCursor(cursorHand, cursorOffset, cursorMode);
    }

    public void OnMouseExit()
    {
        Cursor.SetCursor(null, hotSpot, cursorMode);
    }


}
