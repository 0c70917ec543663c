using UnityEngine;

/// <summary>
/// Runs in edit mode too. Start and Update are empty, so the fields are only held references.
/// </summary>
[ExecuteInEditMode]
public class DistanceTest : MonoBehaviour
{
    public Transform CubeA;
    public Transform CubeB;
    public LineRenderer LineRenderer;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
