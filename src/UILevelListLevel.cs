/*
 * Renders one level's entry in a scrollable level list and turns taps on it into level selection.
 * Start hooks the rewarded-ad "video loaded" event, which is unhooked in OnDestroy, and draws the
 * entry either locked or from the game model. Draw sets which buttons and icons are visible, then
 * calls RefreshStars, RenderLevelThumbnailLineRendererBestScore and RefreshVideoIcon, all of which
 * read the same level model by LevelId. OnClick may first play an interstitial ad, using
 * _lockButton to block further taps, before asking LevelsList to select the level.
 */
using TMPro;
using Belvolix;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ViewModel = Belvolix.MakeShapes.ViewModel.ViewModel;

/**
 * Instance of level in list, can be locked/unlocked. Tells the parent list to SelectLevel.
 */
public class UILevelListLevel : ViewBehaviour
{
    // views
    public GameObject CoinsElement;
    public Image LockImage;
    public Button PlayButton;
    public RawImage LevelViewRawImage;
    public TextMeshProUGUI Progress;
    public Transform Stars;
    public Image BgImage;
    public Transform FinishedButton;
    public RectTransform Lines;
    public RectTransform LineImagePrefab;
    public TextMeshProUGUI LockPrice;
    public GameObject VideoAdIcon;
    public GameObject Question;
    public Image PlayLevelImage;
    public Image PlayLevelImageBig;
    public ParticleSystem ParticleSystem;
    public Image LockStarImage;
    public Transform LockImageBig;
    
    [HideInInspector] public bool DrawLocked;
    /// <summary>
    /// Set by the stage that instantiates this entry, before DrawByModel is called.
    /// </summary>
    [HideInInspector] public int LevelId;
    [HideInInspector] public LevelsList LevelsList;
    Sprite _bgSprite;
    /// <summary>
    /// True only while an interstitial started from OnClick is playing; it is cleared in the ad
    /// callback and by every Draw.
    /// </summary>
    bool _lockButton;
    
    void Start()
    {
        var rewardedAdController = ExternalServices.AdMob.RewardedAdController;
        rewardedAdController.OnVideoLoadedChanged += OnVideoLoadedChanged;
        ParticleSystem.gameObject.SetActive(false);
        // A level waiting for its visual unlock is drawn locked even if the model already unlocked
        // it, so DrawUnlockAnimation can reveal it later.
        if (_viewModel.PendingVisualLevelUnlocks.Contains(LevelId))
        {
            Draw(true);
        }
        else
        {
            DrawByModel();
        }
    }
    
    
    public void OnDestroy()
    {
        var rewardedAdController = ExternalServices.AdMob.RewardedAdController;
        rewardedAdController.OnVideoLoadedChanged -= OnVideoLoadedChanged;
    }

    void OnVideoLoadedChanged()
    {
        RefreshVideoIcon();
    }

    /// <summary>
    /// Shakes the big lock and only when the shake completes redraws from the model, starts the
    /// particles and calls finished, so callers can chain several unlocks in sequence.
    /// </summary>
    public void DrawUnlockAnimation(System.Action finished)
    {
        LockImageBig.DOShakeScale(1).OnComplete(() =>
        {
            ParticleSystem.gameObject.SetActive(true);
            ParticleSystem.Play();
            PlayButton.transform.DOShakeScale(1);
            DrawByModel();
            finished();
        });
    }
    
    
    public void DrawByModel()
    {
        Draw(_model.GameModel.IsLevelLocked(LevelId));
    }

    public void SetBgSprite(Sprite sprite)
    {
        _bgSprite = sprite;
    }

    void Draw(bool locked)
    {
        _lockButton = false;
        var rewardText = CoinsElement.GetComponentInChildren<TextMeshProUGUI>();
        bool finished = false;
        var model = _model.GameModel.GetLevel(LevelId);
        if (locked)
        {
            // Locked entries show the fixed reward3 from the level definition. Unlocked ones show
            // the model's per-second rate, or "0 / s" when there is no model yet.
            rewardText.text = FormatDouble(_definitions.Levels.GetById(LevelId).reward3);
        }
        else
        {
            rewardText.text = (model != null ?FormatDouble(model.CoinsRewardPerSecond) : "0") + " / s";
            Progress.text = (model != null ? model.ScoreFormat.ToString() : "0") + "%";
            // Finished is true only when a model exists and reports IsFinished; finished levels
            // swap the play button for FinishedButton.
            finished = model?.IsFinished == true;
        }
        LockImage.gameObject.SetActive(locked);
        PlayButton.gameObject.SetActive(!locked && !finished);
        FinishedButton.gameObject.SetActive(finished);
        Question.gameObject.SetActive(false);
        // This tests the model's lock state, not the locked argument, so a pending-unlock entry
        // drawn locked still gets its thumbnail behind the lock.
        if (!_model.GameModel.IsLevelLocked(LevelId))
        {
            RenderLevelThumbnailLineRendererBestScore();
        }
            
        RefreshStars();
        LockPrice.text = _definitions.Levels.GetById(LevelId).unlock_price.ToString();
        VideoAdIcon.SetActive(false);
        PlayLevelImage.gameObject.SetActive(true);
        PlayLevelImageBig.gameObject.SetActive(false);
        // Stops any earlier pulse first, so redrawing does not stack tweens on the big play image.
        PlayLevelImageBig.transform.DOKill();
        if (!locked)
        {
            // A level with no recorded points shows the big pulsing play image instead of the
            // small one.
            if (model == null || model.Points.Count == 0)
            {
                PlayLevelImage.gameObject.SetActive(false);
                PlayLevelImageBig.gameObject.SetActive(true);
                TweenFactory.Pulse(PlayLevelImageBig.gameObject);
            }
        }
        RefreshVideoIcon();
        // RefreshVideoIcon checks the model's lock state, which may already be unlocked for a
        // pending unlock, so the icon is forced off again here.
        if (locked)
        {
            VideoAdIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Walks the star children in order, where child n stands for goal n counting from 1. The first
    /// image is the empty star and the second the earned one.
    /// </summary>
    void RefreshStars()
    {
        var model = _model.GameModel.GetLevel(LevelId);
        int index = 1;
        foreach ( Transform star in Stars.transform)
        {
            var images = star.GetComponentsInChildren<Image>(true);
            if (images.Length == 2)
            {
                images[0].gameObject.SetActive(true);
                images[1].gameObject.SetActive(false);   
				if(model != null && model.IsGoalCompleted(index))
                {
                    images[0].gameObject.SetActive(false);
                    images[1].gameObject.SetActive(true);   
                }
            }
            else
            {
                // Every star child must hold exactly two Images, inactive ones included, or
                // drawing the entry fails.
                throw new System.Exception("RefreshStars - incorrect number of images");
            }
            
            index++;
        }
    }
    
    /// <summary>
    /// Draws the player's best attempt as thin line images inside Lines. A level without recorded
    /// points shows the question mark instead.
    /// </summary>
    void RenderLevelThumbnailLineRendererBestScore()
    {
        foreach (Transform line in Lines)
        {
            // Destroy is deferred to the end of the frame, so removing children inside this loop
            // is allowed.
            Destroy(line.gameObject);
        }
        var model = _model.GameModel.GetLevel(LevelId);
        if (model == null || model.Points.Count == 0)
        {
            Question.gameObject.SetActive(true);
            return;
        }
        var points = JsonUtility.FromJson<ContourData>(_definitions.Shapes.GetByLevel(LevelId).contour_points);
        
        var size = Lines.sizeDelta;
        var scaleX =  size.x / ViewModel.SCREEN_REF_WIDTH; // división de anchos;
        var scaleY =  size.y / ViewModel.SCREEN_REF_HEIGHT; // división de altos;
        // Using the smaller ratio keeps the whole reference screen inside Lines: a 200×300 Lines
        // over a 1000×1000 reference gives min(0.2, 0.3) = 0.2.
        var realScale = Mathf.Min(scaleX, scaleY);

        if (points != null && points.Points.Count > 0) 
        { 
            
            var pointsList = LevelViewData.CreateFromDefinition(LevelId, _definitions).GetSortedPoints();
            // Segment i joins sorted point i-1 to point i, each shifted by the player's offset
            // model.Points[k] for definition point k+1; point 0 has no offset. With 5 points and 2
            // offsets, segments 1–3 are drawn, the last ending on unshifted point 3, and segment 4
            // is skipped.
            for (int i = 0; i < pointsList.Count; i++) {
                if (i == 0) {
                    continue;
                }
                if (i <= 1 || model.Points.Count > i - 1 - 1)
                {
                    Vector3 mStart, mEnd;
                
                    
                    var xStart = (pointsList[i - 1].position.x);

                    var yStart = (pointsList[i - 1].position.y);

                    if (i > 1 && model.Points.Count > i - 1 - 1)
                    {
                        xStart -= (model.Points[i - 1 - 1].x);
                        yStart -= (model.Points[i - 1 - 1].y);
                    }
                    var xEnd = (pointsList[i].position.x);
                    var yEnd = (pointsList[i].position.y);
                    if (model.Points.Count > i - 1)
                    {
                        xEnd -= (model.Points[i - 1].x);
                        yEnd -= (model.Points[i - 1].y);
                    }
                    // Moves the origin to the centre of the reference screen and flips y so it
                    // grows upward, then scales into Lines' local space.
                    mStart = new Vector3(((xStart - (ViewModel.SCREEN_REF_WIDTH / 2)) * realScale), (((ViewModel.SCREEN_REF_HEIGHT - yStart) - ViewModel.SCREEN_REF_HEIGHT / 2) * realScale));
                    mEnd = new Vector3(((xEnd - (ViewModel.SCREEN_REF_WIDTH / 2)) * realScale), (((ViewModel.SCREEN_REF_HEIGHT - yEnd) - ViewModel.SCREEN_REF_HEIGHT / 2) * realScale));
                    
                    var obj = Instantiate(LineImagePrefab, Lines.transform);
                    // Each line image sits at the segment's midpoint, its up axis points along the
                    // segment and its height is the segment length.
                    var objPosition = (mStart + mEnd) / 2;
                    obj.transform.localPosition = objPosition;

                    var objRotationUp = mEnd - mStart;
                    objRotationUp = Vector3.Normalize(objRotationUp);

                    obj.transform.up = objRotationUp;
                    
                    var distance = Vector3.Distance(mStart, mEnd);

                    var newSize = obj.GetComponent<RectTransform>().sizeDelta;
                    newSize.y = distance;

                    obj.GetComponent<RectTransform>().sizeDelta = newSize;
                }
            }
        }
    }
    
    /// <summary>
    /// The icon shows only for an unlocked level whose video is loaded and has not yet been played
    /// for this level.
    /// </summary>
    void RefreshVideoIcon()
    {
        var locked = _model.GameModel.IsLevelLocked(LevelId);
        
        VideoAdIcon.gameObject.SetActive(false);
        if (!locked && MainApp.Instance.IsVideoLoaded() && !_model.GameModel.WasVideoPlayedForLevel(LevelId))
        {
            VideoAdIcon.gameObject.SetActive(true);
        }
    }

    /**
     * When user clicks on this element, this method will ask parent list (LevelsList) to select this level.
     */
    public void OnClick()
    {
        if (_lockButton)
        {
            return;
        }
        if (!_model.GameModel.IsLevelLocked(LevelId))
        {
            if (!_model.GameModel.WasVideoPlayedForLevel(LevelId))
            {   
                // The first tap on an unlocked level plays an interstitial when one is loaded. The
                // level is marked as played and selected only in the ad callback, and without a
                // loaded ad it is selected at once.
                if (ExternalServices.AdMob.InterstitialAdController.IsLoaded)
                {
                    _lockButton = true;
                    MainApp.Instance.PlayInterstitialVideo("new_level", (e) =>
                    {
                        _lockButton = false;
                        _model.CommandLevelVideoPlayed(LevelId);
                        LevelsList.SelectLevel(LevelId);
                    });
                }
                else
                {
                    LevelsList.SelectLevel(LevelId);
                }
            }
            else
            {
                LevelsList.SelectLevel(LevelId);
            }
            return;
        }
        // Tapping a locked level only flashes the star and price red twice and plays the
        // insufficient-stars animation. It never selects the level.
        TweenFactory.Tint(LockStarImage, Color.red, 0.25f, 2);
        TweenFactory.Tint(LockPrice, LockPrice.color, Color.red, 0.25f, 2);
        _viewModel.ShowInsufficientStarsAnimation();
    }
}
