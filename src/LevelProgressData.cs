using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running attempt: one offset per passed point (zero for a hit or a skip point) and the tap
/// counts.
/// </summary>
public class LevelProgressData
{
    public List<Vector2> UserPointsDiff;
    public int TotalTaps;
    public int HitTaps;
    public int MissTaps;

    /// <summary>
    /// Hits over the taps the level needs, 0..1.
    /// </summary>
    public float Score
    {
        get
        {
            return TotalTaps > 0 ? (float)HitTaps / TotalTaps : 0f;
        }
    }
}
