/*
 * Renders a level point in edit mode as well as play mode. Its size, material and order label are
 * driven by a few flags. Every setter stores its value and calls Invalidate, which rebuilds the
 * look from scratch, so repeated changes never pile up scale. OnGUI deselects a selected point
 * when the mouse is released or crosses the window edge.
 */
using TMPro;
using UnityEngine;

[ExecuteInEditMode]
public class EditorLevelPointBehaviour : LevelPoint
{
    private float _baseScale = 0.05f;
    private float _textScale = 1f;

    public Material MaterialBase;
    public Material MaterialSkippable;
    public Material MaterialSelected;

    private bool _selected;
    private bool _selected2;
    private bool _skippable;
    private bool _showOrder;
    private int _order;

    private bool _wasMouseDown;
    public LevelViewDataPoint LevelDataPoint;

    public TextMeshPro Text;

    // Start is called before the first frame update
    private void Start()
    {
        Invalidate();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnMouseDown()
    {
    }

    private void OnGUI()
    {
        if (_selected)
        {
            if (Event.current.type == EventType.MouseDown)
            {
                _wasMouseDown = true;
            }

            if (Event.current.type == EventType.MouseEnterWindow || Event.current.type == EventType.MouseUp || Event.current.type == EventType.MouseLeaveWindow)
            {
                Select(false);
            }
        }
    }

    public void Select(bool value)
    {
        _selected = value;
        // Any change of selection also drops a recorded mouse-down.
        _wasMouseDown = false;
        Invalidate();
    }

    public void ShowOrder(bool value)
    {
        _showOrder = value;
        Invalidate();
    }

    public void SetOrder(int order)
    {
        _order = order;
        Invalidate();
    }

    public void SetTextScale(float textScale)
    {
        _textScale = textScale;
        Invalidate();
    }

    /// <summary>
    /// Resets scale and material first, then applies one state by priority: selected, then the
    /// second selection, then skippable. With a base of 0.05 this gives 0.3, 0.15 or 0.025
    /// respectively, and 0.05 otherwise.
    /// </summary>
    private void Invalidate()
    {
        transform.localScale = Vector3.one * _baseScale;
        // Needs a MeshRenderer on the same object. GetComponent is called again on each use.
        GetComponent<MeshRenderer>().material = MaterialBase;

        if (_selected)
        {
            GetComponent<MeshRenderer>().material = MaterialSelected;
            transform.localScale *= 6f;
        }
        else if (_selected2)
        {
            GetComponent<MeshRenderer>().material = MaterialSelected;
            transform.localScale *= 3f;
        }
        else if (_skippable)
        {
            GetComponent<MeshRenderer>().material = MaterialSkippable;
            transform.localScale *= 0.5f;
        }

        // The label is optional. When present it shows _order only while ShowOrder is on.
        if (Text != null)
        {
            Text.gameObject.SetActive(_showOrder);
            Text.transform.localScale = Vector3.one * _textScale;
            Text.text = _order.ToString();
        }
    }

    public void SetBaseScale(float scale)
    {
        _baseScale = scale;
        Invalidate();
    }

    public void Select2(bool value)
    {
        _selected2 = value;
        Invalidate();
    }

    public bool IsSelected()
    {
        return _selected;
    }

    public void SetSkippable(bool value)
    {
        _skippable = value;
        Invalidate();
    }
}
