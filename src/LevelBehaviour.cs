/*
 * Shows one level on screen and tracks the player's progress through it. Prepare clears the
 * previous level, then builds hidden contour segments between consecutive points. It next creates
 * one point object for each non-skipped point and indexes it by order, then switches on content
 * and accelerometer input. Each player segment comes from CreatePlayerShape, is stretched by
 * DrawShape, and can be animated back off in reverse by RollbackPlayerShapes. One LevelController
 * component is attached at a time. Update low-pass filters the accelerometer to pan the
 * background.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LevelBehaviour : ViewBehaviour
{
    #region Members

    public Camera Camera;

    public Transform Content;
    public Transform ContourParent;
    public Material ContourMaterial;
    public GameObject ContourShapePrefab;
    public GameObject ContourPointPrefab;

    public Transform PlayerParent;
    public Material PlayerMaterial;
    public GameObject PlayerShapePrefab;
    public GameObject PlayerPointPrefab;

    public Transform Background;
    /// <summary>
    /// Scales the accelerometer-driven movement in Update; with MobileAccSpeed at 100 the per-frame
    /// factor equals Speed.
    /// </summary>
    public float Speed;

    public Transform ShapePoints;

    public Transform RotationX;
    public Transform RotationY;

    public ParticleSystem Particles1;
    public ParticleSystem Particles2;
    public ParticleSystem FinishedParticle;
    public TutorialHandAnim TutorialHand;
    public TMPro.TextMeshPro MissText;

    [HideInInspector] public LevelViewData LevelViewData;
    [HideInInspector] public GameObject CurrentPlayerPoint;

    /// <summary>
    /// Returns a new array built from the internal list, so callers cannot add or remove shapes
    /// from it.
    /// </summary>
    public PlayerShapeStuct[] PlayerShapes
    {
        get
        {
            return _playerShapes.ToArray();
        }
    }

    [HideInInspector] public PlayerShapeStuct CurrentPlayerShape;
    /// <summary>
    /// Player segments in creation order; the last entry is the one RollbackPlayerShapes shrinks
    /// first.
    /// </summary>
    private List<PlayerShapeStuct> _playerShapes;
    /// <summary>
    /// Every contour segment and point object built for the level, so Clear can destroy them all.
    /// </summary>
    private List<GameObject> _contourShapes;
    /// <summary>
    /// The single point currently running its Tween(false) animation; TweenPoint and ShowStarOn end
    /// it with Tween(true) before replacing or clearing it.
    /// </summary>
    private LevelPoint _tweenPoint;

    private bool _showNearpoints;
    private float _nearpointDiameter;

    private LevelController _controller;

    private bool _isActive;

    #endregion

    #region Internal

    /// <summary>
    /// Pairs a player segment object with the endpoints last passed to DrawShape, which
    /// RollbackPlayerShapes reads to shrink it.
    /// </summary>
    public class PlayerShapeStuct
    {
        public GameObject Shape;
        public Vector3 From;
        public Vector3 To;
    }

    private void Clear()
    {
        // Negative order ends any running point tween without starting a new one.
        TweenPoint(-1, -1);

        var copy = new List<GameObject>();

        if (_contourShapes != null)
        {
            foreach (var shape in _contourShapes)
            {
                copy.Add(shape);
            }
        }

        foreach (var shape in copy)
        {
            // DestroyImmediate removes the objects at once, so objects created or looked up by
            // name later in the same frame never meet the old ones.
            DestroyImmediate(shape);
        }

        // Prepare calls DrawContours and DrawPoints after this, and both add to this list and to
        // _levelPointsFinder, so both collections must be recreated here first.
        _contourShapes = new List<GameObject>();

        var nearpoints = ContourParent.Find("NearpointsContainer");
        if (nearpoints != null)
        {
            DestroyImmediate(nearpoints.gameObject);
        }

        ClearPlayerShapes();

        rotationX = 0;
        rotationY = 0;
        ClearRotation();
        _isActive = false;
        ActivateParticles1(false);

        if (Particles2 != null)
        {
            Particles2.gameObject.SetActive(false);
        }

        _levelPointsFinder = new Dictionary<int, LevelPoint>();

        MissText.gameObject.SetActive(false);

        // Kills the rise and fade tweens started by ShowMissText so they cannot keep acting on the
        // hidden text.
        MissText.transform.DOKill();
        MissText.DOKill();
    }

    public void CreatePlayerPoint()
    {
        if (CurrentPlayerPoint == null)
        {
            CurrentPlayerPoint = Instantiate(PlayerPointPrefab, PlayerParent);
        }

        // An existing player point is reused and only moved back to the world origin.
        CurrentPlayerPoint.transform.position = Vector3.zero;
    }

    #endregion

    #region Public

    public void Prepare()
    {
        HideTutorialHand();

        Clear();

        DrawContours();

        DrawPoints();

        Content.gameObject.SetActive(true);

        _isActive = true;

        // Starting both values equal gives a zero delta on the first Update, so the background
        // does not jump.
        CurrentInputAcceleration = PrevInputAcceleration = Input.acceleration;
        MobileAccSpeed = 100.0f;

        MoveEnabled = true;
    }

    public void ShowTutorialHand(Vector3 position)
    {

    }

    public void HideTutorialHand()
    {
        TutorialHand.gameObject.SetActive(false);
    }

    public void ShowNearpoints(bool show)
    {
        _showNearpoints = show;

        // Rebuilds the container at once so the new flag takes effect.
        InvalidateNearpoints();
    }

    private void InvalidateNearpoints()
    {
        // The old container is removed in every case; a new one is created only when the flag is
        // on and level data is present.
        var nearpoints = ContourParent.Find("NearpointsContainer");

        if (nearpoints != null)
        {
            DestroyImmediate(nearpoints.gameObject);
        }

        if (LevelViewData != null && LevelViewData.LevelPoints != null)
        {
            if (!_showNearpoints)
            {
                return;
            }

            nearpoints = new GameObject("NearpointsContainer").transform;
            // Parenting under ContourParent lets Clear and the next call find the container by
            // name.
            nearpoints.transform.SetParent(ContourParent);

            var pointObjects = new List<GameObject>();

            foreach (var point in LevelViewData.LevelPoints)
            {
                if (!point.Destroy && !point.skipPoint)
                {
                    pointObjects.Add(point.GameObjectInstance.gameObject);
                }
            }
        }
    }

    public void HidePointsExceptFirst()
    {
        // Children come back in hierarchy order, which is the order DrawPoints created them, so
        // index 0 is the first non-skipped point in list order. Every point gets Init, and only
        // that first one has StarOn switched on.
        LevelPoint[] points = ShapePoints.GetComponentsInChildren<LevelPoint>();

        for (int i = 0; i < points.Length; ++i)
        {
            if (i == 0)
            {
                points[i].Init();
                points[i].StarOn.gameObject.SetActive(true);
            }
            else
            {
                points[i].Init();
            }
        }
    }

    #endregion

    private void DrawContours()
    {
        if (LevelViewData == null || LevelViewData.LevelPoints == null)
        {
            return;
        }

        foreach (var pointData in LevelViewData.LevelPoints)
        {
            var pos = LevelViewData.GetWorldPos(pointData.position, Camera);

            var shape = Instantiate(ContourShapePrefab, ContourParent);
            shape.layer = LayerMask.NameToLayer("ShadowShapes");

            // For the highest order GetNextPoint gives null, so the segment goes to GetEndPoint
            // instead. For example, with orders 0–4 and point 0 flagged as end, the last segment
            // runs from 4 back to 0 and closes the outline.
            var nextPointData = LevelViewData.GetNextPoint(pointData);

            if (nextPointData == null)
            {
                nextPointData = LevelViewData.GetEndPoint();
            }

            if (nextPointData != null)
            {
                var nextPos = LevelViewData.GetWorldPos(nextPointData.position, Camera);

                DrawShape(shape, pos, nextPos);

                // The material goes on the root renderer if it has one, otherwise on the first
                // renderer among its children.
                var renderer = shape.GetComponent<MeshRenderer>();
                if (renderer == null)
                {
                    renderer = shape.GetComponentInChildren<MeshRenderer>();
                }

                if (renderer != null)
                {
                    renderer.sharedMaterial = ContourMaterial;
                }

                // DrawShape activates the segment, so it is switched off afterwards; contours
                // start hidden.
                shape.gameObject.SetActive(false);

                _contourShapes.Add(shape);
            }
        }
    }

    private void DrawPoints()
    {
        TweenPoint(-1, -1);

        foreach (var pointData in LevelViewData.LevelPoints)
        {
            // Skipped points get no object and no lookup entry, so GetLevelPointBehaviour returns
            // null for their order.
            if (pointData.skipPoint)
            {
                continue;
            }

            var point = Instantiate(ContourPointPrefab, ShapePoints);
            var pos = LevelViewData.GetWorldPos(pointData.position, Camera);
            point.transform.position = pos;
            point.GetComponent<LevelPoint>().Data = pointData;
            point.GetComponent<LevelPoint>().Init();

            // Point objects share the contour list so Clear destroys them too.
            _contourShapes.Add(point);

            // Keyed by order; if two points share an order, the later one replaces the earlier.
            _levelPointsFinder[pointData.order] = point.GetComponent<LevelPoint>();
        }

        InvalidateNearpoints();
    }

    private Dictionary<int, LevelPoint> _levelPointsFinder;

    public LevelPoint GetLevelPointBehaviour(int order)
    {
        if (_levelPointsFinder != null && _levelPointsFinder.ContainsKey(order))
        {
            return _levelPointsFinder[order];
        }

        return null;
    }

    public void DrawShape(PlayerShapeStuct shape, Vector3 from, Vector3 to)
    {
        DrawShape(shape.Shape, from, to);

        // Stores the endpoints so a later rollback knows where the segment starts and ends.
        shape.From = from;
        shape.To = to;
    }

    public void DrawShape(GameObject shape, Vector3 from, Vector3 to)
    {
        ClearRotation();

        shape.transform.position = from;

        // Aims local z at the target, then sets z scale to the distance and moves half of it along
        // local z. With from (0,0,0) and to (3,4,0), scale z is 5 and the centre lands at
        // (1.5,2,0). A mesh one unit long along z, centred on its pivot, then spans from→to.
        shape.transform.LookAt(to);

        var scale = shape.transform.localScale;
        scale.z = Vector3.Distance(to, from);
        shape.transform.localScale = scale;

        shape.transform.Translate(0, 0, scale.z / 2);

        if (!shape.gameObject.activeSelf)
        {
            shape.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        _isActive = false;

        Clear();

        RemoveController();

        Content.gameObject.SetActive(false);
    }

    public bool IsActive()
    {
        // Reports whether Content is shown, not the _isActive flag used by Update.
        return Content.gameObject.activeSelf;
    }

    public T AddController<T>() where T : LevelController
    {
        // Removing first keeps at most one controller attached; the new one gets Init straight
        // after AddComponent.
        RemoveController();

        _controller = gameObject.AddComponent<T>();
        _controller.Init();

        return (T)_controller;
    }

    public void RemoveController()
    {
        if (_controller != null)
        {
            // Stop runs before the component is destroyed.
            _controller.Stop();
            DestroyImmediate(_controller);
            _controller = null;
        }
    }

    public LevelController GetController()
    {
        return _controller;
    }

    public PlayerShapeStuct CreatePlayerShape()
    {
        CurrentPlayerShape = new PlayerShapeStuct();
        CurrentPlayerShape.Shape = Instantiate(PlayerShapePrefab, PlayerParent);
        CurrentPlayerShape.Shape.layer = LayerMask.NameToLayer("PlayerShapes");
        CurrentPlayerShape.Shape.gameObject.SetActive(false);
        // The shape starts hidden at the origin; the first DrawShape call places and shows it.
        CurrentPlayerShape.Shape.transform.position = Vector3.zero;

        {
            var renderer = CurrentPlayerShape.Shape.GetComponent<Renderer>();

            if (renderer == null)
            {
                renderer = CurrentPlayerShape.Shape.GetComponentInChildren<Renderer>();
            }

            renderer.sharedMaterial = PlayerMaterial;
        }

        _playerShapes.Add(CurrentPlayerShape);

        return CurrentPlayerShape;
    }

    public void HidePoint(int order)
    {
        var point = GetLevelPointBehaviour(order);
        if (point != null)
        {
            point.Init();
        }

    }

    public void ClearPlayerShapes()
    {
        // Children are collected first because destroying them while iterating the transform would
        // change the set being walked. Player shapes and the player point are both created under
        // PlayerParent.
        var list = new List<GameObject>();

        foreach (Transform child in PlayerParent)
        {
            list.Add(child.gameObject);
        }

        foreach (GameObject item in list)
        {
            DestroyImmediate(item);
        }

        CurrentPlayerShape = null;
        _playerShapes = new List<PlayerShapeStuct>();

        DestroyImmediate(CurrentPlayerPoint);
        CurrentPlayerPoint = null;
    }

    public void RollbackPlayerShapes(Action callback, float totalDistance, int order)
    {
        // Zero total distance returns at once and calls the callback.
        if (totalDistance == 0)
        {
            callback?.Invoke();
            return;
        }

        HidePoint(order);

        var from = CurrentPlayerShape.From;
        var to = CurrentPlayerShape.To;
        var currentDistance = Vector3.Distance(from, to);

        // Tweens the captured to toward from, redrawing each update, so the segment shrinks back
        // to its start. Duration is length / total × 0.5: with segments 2 and 3 and total 5, they
        // take 0.2 s and 0.3 s, 0.5 s in all.
        DOTween.To(() => to, x => to = x, from, currentDistance / totalDistance * .5f).SetEase(Ease.Linear).OnUpdate(() =>
        {
            DrawShape(CurrentPlayerShape, from, to);

        }).OnComplete(() =>
        {
            _playerShapes.Remove(CurrentPlayerShape);

            if (_playerShapes.Count == 0)
            {
                if (callback != null)
                {
                    callback.Invoke();
                }
            }
            else
            {
                // The previous segment becomes current and the walk continues with the point
                // before this order.
                CurrentPlayerShape = _playerShapes[_playerShapes.Count - 1];
                RollbackPlayerShapes(callback, totalDistance, LevelViewData.GetPrevPoint(order).order);
            }
        });
    }

    public void SetHit(int order)
    {
        if (order < 0)
        {
            return;
        }

        LevelPoint[] points = ShapePoints.GetComponentsInChildren<LevelPoint>();

        // Only the first point whose data order matches is marked.
        foreach (var point in points)
        {
            if (point.Data.order == order)
            {
                point.IsHit = true;
                break;
            }
        }
    }

    public void ShowStarOn(int order)
    {
        if (order < 0)
        {
            return;
        }

        var levelPoint = GetLevelPointBehaviour(order);
        if (levelPoint == null)
        {
            return;
        }

        // If this point is the one tweening, its tween is ended and the reference cleared so
        // TweenPoint will not end it again later.
        if (levelPoint == _tweenPoint)
        {
            _tweenPoint.Tween(true);
            _tweenPoint = null;
        }

        // Stops earlier move or shake tweens on the point before starting a 0.2 s scale shake.
        levelPoint.transform.DOKill();

        levelPoint.Init();
        levelPoint.StarOn.gameObject.SetActive(true);

        levelPoint.transform.DOShakeScale(0.2f, 1f, 10, 90, true);
    }

    public void TweenPoint(int order, int prevOrder)
    {
        if (_tweenPoint != null)
        {
            _tweenPoint.Tween(true);
            _tweenPoint = null;
        }

        if (order < 0)
        {
            return;
        }

        var prevPoint = GetLevelPointBehaviour(prevOrder);
        var point = GetLevelPointBehaviour(order);

        if (point != null)
        {
            _tweenPoint = point;
            _tweenPoint.Tween(false);

            if (prevPoint != null)
            {
                // When a previous point exists, the new point slides from there to its own
                // position over 0.3 s.
                var to = point.transform.position;

                point.transform.position = prevPoint.transform.position;

                point.transform.DOMove(to, 0.3f);
            }
        }
    }

    #region Unity

    private Vector3 PrevInputAcceleration;
    private Vector3 CurrentInputAcceleration;

    private bool MoveEnabled;

    private float MobileAccSpeed;

    private void Update()
    {
        if (!_isActive)
        {
            return;
        }

        if (Particles1 != null && Particles1.gameObject.activeSelf)
        {
            // Particles1 follows the player point and keeps its rotation except x, which is
            // zeroed; a player point must exist while Particles1 is active.
            Particles1.gameObject.transform.position = CurrentPlayerPoint.transform.position;

            var rot = CurrentPlayerPoint.transform.eulerAngles;
            rot.x = 0;
            Particles1.gameObject.transform.eulerAngles = rot;
        }

        // Low-pass filter: each frame keeps 90% of the old value and takes 10% of the new reading.
        // A jump from 0 to 1 in x gives 0.1, then 0.19, and so on.
        CurrentInputAcceleration = 0.1f * Input.acceleration + 0.9f * CurrentInputAcceleration;

        if (MoveEnabled)
        {
            var moveInputAcceleration = CurrentInputAcceleration - PrevInputAcceleration;

            // With Speed 2 and MobileAccSpeed 100 the factor is 2. An x delta of 0.1 then gives
            // moveX 0.2, adds 20 to rotationX (kept within ±25), and moves the background 0.2
            // along its local x.
            float factor = (Speed / 100) * MobileAccSpeed;

            float moveX = moveInputAcceleration.x * factor;
            float moveY = moveInputAcceleration.y * factor;

            rotationX += moveX * 100;
            rotationY += moveY * 100;

            rotationX = Mathf.Clamp(rotationX, -25f, 25f);
            rotationY = Mathf.Clamp(rotationY, -25f, 25f);

            Background.Translate(moveX, moveY, 0);
        }

        // Updated even when movement is off, so re-enabling it does not apply a stored-up delta.
        PrevInputAcceleration = CurrentInputAcceleration;
    }

    public void ClearRotation()
    {
    }

    private float rotationX;
    private float rotationY;

    public void SetRotation()
    {
        if (!_isActive)
        {
            return;
        }
    }

    private void LateUpdate()
    {
        if (!_isActive)
        {
            return;
        }

        SetRotation();
    }

    public void ActivateParticles1(bool value)
    {
        // The flag is stored even when no Particles1 is assigned.
        _particles1Active = value;

        if (Particles1 != null)
        {
            Particles1.gameObject.SetActive(value);
        }
    }

    private bool _particles1Active;

    public void PlayParticles2(Vector3 position)
    {
        if (Particles2 != null)
        {
            Particles2.gameObject.SetActive(true);
            Particles2.gameObject.transform.position = position;
            Particles2.Play();
        }
    }

    public void ShowMissText(LevelViewDataPoint levelPoint)
    {
        var pos = LevelViewData.GetWorldPos(levelPoint.position, Camera);

        MissText.gameObject.SetActive(true);

        MissText.transform.DOKill();
        MissText.DOKill();

        // Resets full opacity, since an earlier fade leaves alpha at 0.
        MissText.color = Color.white;

        MissText.transform.position = pos;

        // The text rises 0.5 units while fading out over 0.5 s, then hides itself; the DOKill
        // calls above stop any earlier run first.
        MissText.transform.DOMoveY(MissText.transform.position.y + 0.5f, 0.5f);
        MissText.DOFade(0, 0.5f).OnComplete(() =>
        {
            MissText.gameObject.SetActive(false);
        });
    }
    #endregion
}
