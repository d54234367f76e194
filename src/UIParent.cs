/*
 * MonoBehaviour base offering empty virtual Initialize and Updated for overriding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class UIParent : MonoBehaviour
{
    public virtual void Initialize(Vector2 camPos)
    {
    }

    public virtual void Updated()
    {
    }
}
