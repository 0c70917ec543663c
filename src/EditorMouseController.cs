/*
 * Holds a callback for GUI mouse events, a camera and a mouse-down flag for edit-mode use.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class EditorMouseController : MonoBehaviour
{
    public Action<Event> MouseEventCallback;

    public Camera Camera;

    public bool _wasMouseDown;

    private void OnSceneGUI()
    {
    }

    private void OnGUI()
    {
    }
}
