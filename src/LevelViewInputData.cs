/*
 * A plain holder of a level's data, camera, particle colours, background, shape prefab and
 * parents, screen bounds and materials. It has no methods, so users fill and read its public
 * fields directly.
 */
using UnityEngine;

public class LevelViewInputData
{
    public LevelViewData LevelData;

    public Camera Camera;

    public Transform Particles;
    public Color ParticlesColorFrom;
    public Color ParticlesColorTo;

    public SpriteRenderer Background;

    public GameObject ShapePrefab;
    public Transform ShapeParent;

    public GameObject FrontObjectPrefab;
    public Transform LevelsParent;

    public Transform FrontObjectHolder;

    public Rect ScreenBounds;

    public SpriteRenderer BackgroundSpriteRenderer;
    public Sprite BackgroundSprite;

    public Material ShapeMaterial;
    public Texture ShapeTexture;

    public Transform ShadowsParent;
}
