/*
 * Holds one level's data as an asset: its ordered contour points, offset and settings loaded from
 * game definitions. Contour JSON is parsed into LevelViewDataPoint entries whose order is at first
 * their index, and it can be written back after sorting by order. Queries walk the list to find
 * the next, previous, start or end point by order. GetWorldPos and GetScreenPos convert between
 * reference-resolution point coordinates and world space via a camera.
 */
using System.Collections.Generic;
using Belvolix.MakeShapes.ViewModel;
using Belvolix.Model;
using UnityEngine;

/// <summary>
/// Serialized form of the contour handled by JsonUtility; SkipPoints and EndPoint are indexes into
/// Points.
/// </summary>
[System.Serializable]
public class ContourData
{
    public int Version;

    public Vector2Int Offset;

    public int StartPoint;

    public int EndPoint;

    public List<Vector2Int> Points;

    public List<int> SkipPoints;
}

[System.Serializable]
public class LevelViewDataPoint
{
    public int order;

    /// <summary>
    /// Position in reference-resolution coordinates before Offset is added.
    /// </summary>
    public Vector2Int position;

    public bool endPoint;

    public bool skipPoint;

    /// <summary>
    /// NonSerialized fields are left out of both the JSON and the asset.
    /// </summary>
    [System.NonSerialized]
    public EditorLevelPointBehaviour GameObjectInstance;

    [System.NonSerialized]
    public LevelPoint LevelPoint;

    [System.NonSerialized]
    public bool Destroy;

    /// <summary>
    /// Copies the serialized fields and GameObjectInstance; LevelPoint and Destroy are left at
    /// their defaults.
    /// </summary>
    public LevelViewDataPoint Clone()
    {
        return new LevelViewDataPoint()
        {
            order = this.order,
            position = this.position,
            endPoint = this.endPoint,
            skipPoint = this.skipPoint,
            GameObjectInstance = this.GameObjectInstance
        };
    }
}

[System.Serializable]
public class LevelViewData : ScriptableObject
{
    public int LevelId;

    public StructLevel StructLevel;
    public StructShape StructShape;

    public string LevelName;

    public float LevelSpeed;

    public string Steer;

    public float NearpointDiameter;
    public float NearpointSpeed;

    public List<LevelViewDataPoint> LevelPoints;

    public Vector2 Offset;
    public Material Material;
    public Texture Texture;
    public Sprite Background;

    public void Init()
    {
        Offset = Vector2.zero;

        LevelPoints = new List<LevelViewDataPoint>();
    }

    /// <summary>
    /// Finds the smallest order above current among non-skipped points, or null if none.
    /// </summary>
    public LevelViewDataPoint GetNextTappablePoint(LevelViewDataPoint current)
    {
        LevelViewDataPoint n = null;

        foreach (var point in LevelPoints)
        {
            if (!point.skipPoint && point.order > current.order)
            {
                if (n == null || n.order > point.order)
                {
                    n = point;
                }
            }
        }

        return n;
    }

    public LevelViewDataPoint GetPrevPoint(LevelViewDataPoint current)
    {
        return GetPrevPoint(current.order);
    }

    /// <summary>
    /// Finds the largest order below the given one, or null if there is none.
    /// </summary>
    public LevelViewDataPoint GetPrevPoint(int order)
    {
        LevelViewDataPoint n = null;

        foreach (var point in LevelPoints)
        {
            if (point.order < order)
            {
                if (n == null || n.order < point.order)
                {
                    n = point;
                }
            }
        }

        return n;
    }

    public LevelViewDataPoint GetPoint(int order)
    {
        foreach (var point in LevelPoints)
        {
            if (point.order == order)
            {
                return point;
            }
        }

        return null;
    }

    public LevelViewDataPoint GetNextPoint(LevelViewDataPoint current)
    {
        LevelViewDataPoint n = null;

        foreach (var point in LevelPoints)
        {
            if (point.order > current.order)
            {
                if (n == null || n.order > point.order)
                {
                    n = point;
                }
            }
        }

        return n;
    }

    public LevelViewDataPoint GetStartPoint()
    {
        LevelViewDataPoint n = null;

        foreach (var point in LevelPoints)
        {
            if (n == null || n.order > point.order)
            {
                n = point;
            }
        }

        return n;
    }

    /// <summary>
    /// Returns the first point flagged as end in list order. If none is flagged, it returns the
    /// highest order, and null for an empty list.
    /// </summary>
    public LevelViewDataPoint GetEndPoint()
    {
        LevelViewDataPoint n = null;

        foreach (var point in LevelPoints)
        {
            if (point.endPoint)
            {
                return point;
            }

            if (n == null || n.order < point.order)
            {
                n = point;
            }
        }

        return n;
    }

    public void SetEndPoint(int order)
    {
        foreach (var point in LevelPoints)
        {
            // Only points with a matching order end up flagged; an unmatched order clears every
            // flag.
            point.endPoint = order == point.order;
        }
    }

    /// <summary>
    /// Reused buffer; Vector3 is a struct, so each return hands the caller a copy.
    /// </summary>
    private Vector3 _temp;

    public Vector3 GetWorldPos(Vector2 pos, Camera camera)
    {
        // x is scaled from reference width to real width. y is flipped because point data grows
        // downward while Unity screen y grows upward.
        _temp.x = (pos.x + Offset.x) / ViewModel.SCREEN_REF_WIDTH * ViewModel.SCREEN_WIDTH;
        _temp.y = ViewModel.SCREEN_HEIGHT - (pos.y + Offset.y) / ViewModel.SCREEN_REF_HEIGHT * ViewModel.SCREEN_HEIGHT;
        _temp.z = 0;

        _temp = camera.ScreenToWorldPoint(_temp);

        // Forces the result onto the z = 0 plane.
        _temp.z = 0;

        return _temp;
    }

    public static Vector3 GetScreenPos(Vector3 position, Camera camera)
    {
        position.z = 0;
        position = camera.WorldToScreenPoint(position);
        position.z = 0;
        // Flips y back to downward-growing, but stays in real screen pixels rather than reference
        // units.
        position.y = ViewModel.SCREEN_HEIGHT - position.y;

        return position;
    }

    public Vector2Int GetScreenPosition(LevelViewDataPoint point)
    {
        // The offset is truncated to an integer before being added.
        return new Vector2Int(point.position.x + (int)Offset.x, point.position.y + (int)Offset.y);
    }

    public static LevelViewData CreateFromDefinition(int levelId, Definitions definitions, LevelViewData input = null)
    {
        // Returns null when no level has this id; a supplied input object is reused instead of a
        // new one.
        StructLevel levelModel = definitions.Levels.GetById(levelId);

        if (levelModel != null)
        {
            StructShape shapeModel = definitions.Shapes.GetByLevel(levelId);

            if (input == null)
            {
                input = ScriptableObject.CreateInstance<LevelViewData>();
            }

            input.LevelId = levelModel.id;
            input.StructLevel = levelModel;
            input.StructShape = shapeModel;

            input.LevelName = shapeModel.name;

            input.LevelSpeed = shapeModel.speed;
            // Steer must be set before parsing, because ParseContourDataJSON checks it.
            input.Steer = shapeModel.steer;

            input.NearpointDiameter = shapeModel.nearpoint_diameter;
            input.NearpointSpeed = shapeModel.nearpoint_speed;

            input.ParseContourDataJSON(shapeModel.contour_points);

            return input;
        }

        return null;
    }

    public void ParseContourDataJSON(string jsonData)
    {
        var data = JsonUtility.FromJson<ContourData>(jsonData);
        // If parsing yields null, the existing points and offset stay unchanged.
        if (data != null)
        {
            Offset = data.Offset;

            // CreatePoint appends to LevelPoints, so the list is replaced before the loop.
            LevelPoints = new List<LevelViewDataPoint>();

            foreach (var point in data.Points)
            {
                var pointIndex = LevelPoints.Count;

                var pointData = CreatePoint();

                pointData.position = point;
                pointData.order = pointIndex;
                pointData.endPoint = data.EndPoint == pointIndex;
            }

            // Skip indexes refer to positions in this freshly built list.
            foreach (var index in data.SkipPoints)
            {
                LevelPoints[index].skipPoint = true;
            }

            //счетчик прев точек для правил CCv
            if(Steer == "ccw")
            {
                // Keeps index 0 at order 0 and renumbers the rest from the end, starting at 2. For
                // four points, indexes 3, 2, 1 get orders 2, 3, 4.
                int order = 2;
                for (int i = LevelPoints.Count - 1; i > 0; --i)
                {
                    LevelPoints[i].order = order++;
                }
            }
        }
    }
        

    public string GetContourDataJSON()
    {
        // Sorting first makes list indexes match the order sequence, so EndPoint and SkipPoints
        // are saved as those indexes. StartPoint is written as 0, and if several points are
        // flagged as end, the last one wins.
        SortPointsByOrder();

        var data = new ContourData();

        data.Version = 1;
        data.Offset = new Vector2Int((int)Offset.x, (int)Offset.y);
        data.StartPoint = data.EndPoint = 0;
        data.Points = new List<Vector2Int>();
        data.SkipPoints = new List<int>();

        foreach (var point in LevelPoints)
        {
            data.Points.Add(new Vector2Int(point.position.x, point.position.y));

            if (point.endPoint)
            {
                data.EndPoint = LevelPoints.IndexOf(point);
            }

            if (point.skipPoint)
            {
                data.SkipPoints.Add(LevelPoints.IndexOf(point));
            }
        }

        return JsonUtility.ToJson(data);
    }

    /// <summary>
    /// Selection sort by order that replaces the list instance; among equal orders the one earlier
    /// in the list comes first.
    /// </summary>
    public void SortPointsByOrder()
    {
        var dataPointList = new List<LevelViewDataPoint>();

        while (LevelPoints.Count > 0)
        {
            LevelViewDataPoint minOrderPoint = null;

            foreach (var dataPoint in LevelPoints)
            {
                if (minOrderPoint == null || dataPoint.order < minOrderPoint.order)
                {
                    minOrderPoint = dataPoint;
                }
            }

            LevelPoints.Remove(minOrderPoint);
            dataPointList.Add(minOrderPoint);
        }

        LevelPoints = dataPointList;
    }

    public LevelViewDataPoint CreatePoint()
    {
        var point = new LevelViewDataPoint();
        LevelPoints.Add(point);
        return point;
    }

    /// <summary>
    /// Walks from the lowest order through each next order, then appends the end point once the
    /// walk runs out.
    /// </summary>
    public List<LevelViewDataPoint> GetSortedPoints()
    {
        var list = new List<LevelViewDataPoint>();

        var first = GetStartPoint();
        var last = GetStartPoint();

        var end = GetEndPoint();

        list.Add(first);

        while (true)
        {
            last = GetNextPoint(last);
            if (last == null)
            {
                list.Add(end);
                break;
            }
            else
            {
                list.Add(last);
            }
        }

        return list;
    }

    public int GetTappablePoints()
    {
        int cnt = 0;

        foreach (var point in LevelPoints)
        {
            if (!point.skipPoint)
            {
                cnt++;
            }
        }

        return cnt;
    }

    public List<Vector2> AutoplayPoints;
}
