/*
 * Stretches this object between two points. It is placed at FromPos facing ToPos, its z scale is
 * set to their distance, and it then moves half that distance forward. For example, (0,0,0) to
 * (0,0,4) ends at (0,0,2) with z scale 4.
 */
using UnityEngine;

public class EditorLinePrefabController : MonoBehaviour
{
    public Vector3 FromPos;
    public Vector3 ToPos;

    public void SetLine(Vector3 from, Vector3 to)
    {
        FromPos = from;
        ToPos   = to;

        var distance = Vector3.Distance(ToPos, FromPos);

        transform.position = FromPos;
        transform.LookAt(ToPos);

        var scale = transform.localScale;
        transform.localScale = new Vector3(scale.x, scale.y, distance);

        transform.Translate(0f, 0f, distance / 2.0f );
    }
}
