/*
 * Builds and maintains the scene objects for one battle unit or building described by an
 * IBattleUnit model. The constructor loads the root prefab, attaches optional child views and
 * subscribes to the model's PropertyChanged and unit events, then runs a fixed sequence of Update
 * methods to set the first visual state. Property notifications are merged into one pending
 * PropertyNameCollection under lock(this), and a callback queued through UpdateManager.BeginInvoke
 * later drains it and sends each changed name to its refresh method. Most child views are created
 * lazily, and _DisposeInternal releases them through PrefabUtils and unhooks the model handlers.
 * Delayed callbacks check the disposed flag because they can run after disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using Mineria.Audio;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Utils;
using ServiceHub.View;

/// <summary>
/// The view representation of an army unit
/// </summary>
public sealed partial class ArmyView2 : DisposableObject, IPlacement
{
    /// <summary>
    /// Property names changed since the last drain. ModelObjectPropertyChanged writes or merges
    /// into it, and GetObservedProperties swaps it to null, both under lock(this). Null means
    /// nothing is pending.
    /// </summary>
    private PropertyNameCollection _observedProperties = null;
    /// <summary>
    /// Local position of the root prefab as loaded, plus the constructor's originalPosition for
    /// non-buildings. UpdatePosition and CreateMovementView add the isometric grid position to this
    /// base.
    /// </summary>
    private Vector3 _originalPos;
    /// <summary>
    /// Base local position of the upgrading view, which UpdatePosition offsets by the grid position
    /// in the same way as the root.
    /// </summary>
    private Vector3 _originalUpgradePos;
    /// <summary>
    /// Animator local position at construction. ApplyFacing restores it before each mirror step, so
    /// repeated turns do not accumulate offsets.
    /// </summary>
    private Vector3 _originalSpritePos;
    private Animator _animator;
    private AmmoEmitter _ammoEmitter;
    private SelectionRingHost _selectedAura;
    private CoaDisplay _loadingProgressBattlePic;
    private CoaDisplay _loadingProgressCampPic;
    /// <summary>
    /// Taken from the constructor's isEnemy flag. When true, GetUnitTag mirrors the tag and
    /// UpdateOwnerTint swaps the ally and enemy colors.
    /// </summary>
    private bool _canBeIdle;
    private HealthBar _idleView;
    /// <summary>
    /// Time.time at the moment RefreshHealthBar last showed the bar. HideHealthBarIfIdle measures
    /// the 1.5 second delay from this value.
    /// </summary>
    private float _healthShownTime;
    private IPlacementProvider _placementProvider;
    private NameLabel _loadingProgress;

    private GameObject _upgradingView;
    private GameObject _pointStatImage;
    private GameObject _attackingView;

    private UISpriteArray _resourcesView;

    private GameObject _amountView;
    private GameObject _loadingCircleView;
    private GameObject _feedbackStat;
    private GameObject _shieldView;
    private SmoothRotate _directionSmoothRotate;
    /// <summary>
    /// Last key passed to SetAnimationState. The health bar in _idleView is rebuilt only when this
    /// key changes.
    /// </summary>
    private string _currentNameViewKey;

    /// <summary>
    /// Exposed through IsAnimationPaused and SetAnimationPaused. UpdatePointer disables the
    /// animator while the unit is Idle and this flag is true.
    /// </summary>
    private bool _isEnemySelected;

    /// <summary>
    /// Stored in _upwardView local space while the view is alive. _DisposeInternal converts it to
    /// world space before releasing the root, so GetPosition returns a world point in both states.
    /// </summary>
    private Vector3 _centroidPos;

    private IBattleUnit _modelInfo;

    private GameObject _upwardView;

    /// <summary>
    /// Ensures ShowOpponentExplosion triggers its effect at most once for each view.
    /// </summary>
    private bool _opponentExplosionShown;

    /// <summary>
    /// Every Update call at the end reads _modelInfo, so _modelInfo must be assigned before the
    /// init region runs.
    /// </summary>
    public ArmyView2(IBattleUnit modelInfo, Transform parent, IPlacementProvider placementProvider, Vector3 originalPosition, bool isEnemy)
    {
        #region UnitView Creation

        string prefabName = modelInfo.ArmyViewInfo.PrefabName;
        // A building of UnitType 0 whose BuildingData.Property has the 8 bit set uses a different
        // prefab. For example, Property 12 gives 12 & 8 = 8, so the prefab is swapped, while
        // Property 4 gives 0 and keeps the prefab named in ArmyViewInfo.
        if (StatHelper.IsBuilding(modelInfo) && modelInfo.UnitType == 0
            && modelInfo.BuildingData != null && (modelInfo.BuildingData.Property & 8) > 0)
        {
            prefabName = MessageFactory.LookupString(1648958684);
        }
        _upwardView = PrefabUtils.LoadInstance(prefabName);

        _upwardView.transform.parent = parent;

        // Scale multiplies both the size and the prefab's own local offset, so the offset stays
        // proportional. With Scale 2, a prefab local position of (0,1,0) becomes (0,2,0).
        _upwardView.transform.localScale = _upwardView.transform.localScale * modelInfo.ArmyViewInfo.Scale;
        _upwardView.transform.localPosition = _upwardView.transform.localPosition * modelInfo.ArmyViewInfo.Scale;


        if (StatHelper.IsBuilding(modelInfo))
        {
            IUnitRecord entity = modelInfo as IUnitRecord;
            if (entity != null)
                _upwardView.name = string.Format(MessageFactory.LookupString(1648918319), ChestList.Current.GetBuilding(modelInfo.UnitType, 1).Name, entity.UnitID);

            // Only unit types 3, 4 and 18 fetch a UISpriteArray. These are the same three types
            // that UpdateResourcesView maps to Crystal, Mithril and Gold.
            switch (modelInfo.UnitType)
            {
                case 3:
                case 4:
                case 18:
                    _resourcesView = _upwardView.GetComponentInChildren<UISpriteArray>();
                    break;
            }

            if (modelInfo.IsUpgrading)
            {
                #region Upgrading View Creation

                // Tile sizes 8 and 10 share one prefab, size 6 has its own, and sizes 2 and 4
                // share another.
                switch (modelInfo.ArmyUnitInfo.TileSize)
                {
                    case 8:
                    case 10:
                        _upgradingView = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958714));
                        break;
                    case 6:
                        _upgradingView = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958593));
                        break;
                    case 2:
                    case 4:
                        _upgradingView = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958628));
                        break;
                }
                MineriaExtensions.FindChildByName(_upgradingView, MessageFactory.LookupString(1648918057)).SetActive(false);

                // The upgrading view is parented beside the root rather than under it, so
                // UpdatePosition has to move it separately using _originalUpgradePos.
                _upgradingView.transform.parent = parent;
                _originalUpgradePos = _upgradingView.transform.localPosition;

                #endregion
            }

            // Traps get no level label. Other buildings get one built from the building data at
            // the unit's current level.
            if (!modelInfo.ArmyUnitInfo.IsTrap)
                BuildingView.CreateLevelLabel(_upwardView.transform, ChestList.Current.GetBuilding(modelInfo.UnitType, modelInfo.UnitLevel),
                                               modelInfo.UnitLevel);
        }
        else
        {
            IUnitRecord entity = modelInfo as IUnitRecord;
            if (entity != null)
                _upwardView.name = string.Format(MessageFactory.LookupString(1648918319), PlayerState.Current.GetCell(StatHelper.ToTroopType(modelInfo.UnitType), 0).Name, entity.UnitID);

        }

        // An existing SmoothRotate on the joint child is reused. A newly added one starts
        // disabled.
        var jointObject = MineriaExtensions.GetChild(_upwardView, MessageFactory.LookupString(1648936530));
        if (jointObject != null)
        {
            _directionSmoothRotate = jointObject.GetComponent<SmoothRotate>();
            if (_directionSmoothRotate == null)
            {
                _directionSmoothRotate = jointObject.AddComponent<SmoothRotate>();
                _directionSmoothRotate.enabled = false;
            }

            _feedbackStat = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958539));
            // The feedback icon is parented to the rotator so it turns along with it. It starts
            // hidden until UpdatePointer shows it.
            _feedbackStat.transform.parent = _directionSmoothRotate.transform;
            _feedbackStat.transform.localRotation = Quaternion.identity;
            _feedbackStat.transform.localScale = Vector3.one * 2f;
            _feedbackStat.transform.localPosition = new Vector3(0f, 1f, -0.1f);
            // Sorting order 5 is the same order that ChangeGuildViewsSortingLayer gives to guild
            // sprites placed on this icon.
            _feedbackStat.GetComponent<Renderer>().sortingOrder = 5;
            _feedbackStat.SetActive(false);
        }

        // Buildings keep only the prefab's own position. Units also add the originalPosition
        // passed in by the caller.
        _originalPos = _upwardView.transform.localPosition;
        if (!StatHelper.IsBuilding(modelInfo))
            _originalPos += originalPosition;


        _canBeIdle = isEnemy;

        _placementProvider = placementProvider;

        // The tag looked up here is the same one used by GetBodyRenderer and CreatePreviewObject
        // to find the body sprite.
        _animator = MineriaExtensions.FindChildComponentByTag<Animator>(_upwardView, MessageFactory.LookupString(1648958564));

        if (_animator != null)
        {
            _animator.enabled = true;

            _originalSpritePos = _animator.transform.localPosition;

            _ammoEmitter = _animator.GetComponent<AmmoEmitter>();

            _attackingView = MineriaExtensions.GetChild(_animator.gameObject, MessageFactory.LookupString(1648974192));

            // Trap bodies move to another sorting layer and get alpha 0, so they start invisible.
            // GetBodyRenderer searches the hierarchy again on every call.
            if (modelInfo.ArmyUnitInfo.IsTrap)
            {
                GetBodyRenderer().sortingLayerName = MessageFactory.LookupString(1648937912);
                var c = GetBodyRenderer().color;
                c.a = 0;
                GetBodyRenderer().color = c;
            }
        }

        _shieldView = MineriaExtensions.GetChild(_upwardView, MessageFactory.LookupString(1648958491));

        _observedProperties = null;

        _modelInfo = modelInfo;
        // Both handlers registered here are removed again in _DisposeInternal.
        _modelInfo.PropertyChanged += ModelObjectPropertyChanged;

        _modelInfo.Subscribe(new UnitEventHandler(OnUnitEvent));

        #endregion

        #region Init Methods

        // UpdatePosition must run before UpdateCentroid, because the centroid is computed with the
        // root transform's InverseTransformPoint. UpdateHealthView sets the first animation key,
        // which creates the health bar.
        UpdateHealthView();

        UpdateUpwardView();

        // Random.Range with int bounds excludes the upper bound, so the result is 0 or 1. The unit
        // therefore starts facing either -135 or 135.
        var dir = UnityEngine.Random.Range(0, 2) == 0 ? -135 : 135;
        ApplyFacing(dir);

        UpdatePosition();

        UpdateCentroid();

        UpdatePointer();

        UpdateIsSelected();

        UpdateOwnerTint();

        UpdateResourcesView();

        UpdateLoadingCircleView();

        #endregion
    }

    /// <summary>
    /// Returns null when the prefab has no joint child.
    /// </summary>
    public GameObject GetRotatorObject()
    {
        if (_directionSmoothRotate != null)
            return _directionSmoothRotate.gameObject;
        return null;
    }

    protected string GetAnimationState()
    {
        return _currentNameViewKey;
    }

    /// <summary>
    /// Only a changed key rebuilds the health bar through UpdateNameView. Passing the current key
    /// again does nothing.
    /// </summary>
    protected void SetAnimationState(string value)
    {
        if (_currentNameViewKey != value)
        {
            _currentNameViewKey = value;
            UpdateNameView(_currentNameViewKey);
        }
    }

    public bool IsAnimationPaused()
    {
        return _isEnemySelected;
    }

    public void SetAnimationPaused(bool value)
    {
        _isEnemySelected = value;
    }

    /// <summary>
    /// Before disposal, the local centroid is transformed through the live root. After disposal,
    /// the world point stored by _DisposeInternal is returned as it is.
    /// </summary>
    public Vector3 GetPosition()
    {
        if (IsDisposed)
            return _centroidPos;
        return _upwardView.transform.TransformPoint(_centroidPos);
    }

    public Vector3 GetOffset()
    {
        // Unlike UpdatePosition, this is the bare isometric grid position and does not include
        // _originalPos.
        return CoordinateHelper.ToIso((Vector2)((IPositioned)_modelInfo).Position);
    }

    /// <summary>
    /// Gets the name label, creating it if it's null
    /// </summary>
    /// <returns></returns>
    private NameLabel GetLoadingProgress()
    {
        // On first use, the label is positioned at the center of the root's outermost renderer
        // bounds while still under the root's parent. Reparenting through transform.parent keeps
        // that world position, and then the label is raised 1.6 units and shifted against the
        // default dialog forward.
        if (_loadingProgress == null)
        {
            _loadingProgress = new NameLabel(MessageFactory.LookupString(1648958470), _upwardView.transform.parent);
            _loadingProgress.SetProgress(10f);
            _loadingProgress.GetView().transform.localPosition = MineriaExtensions.GetOutermostRendererBounds(_upwardView).center;
            _loadingProgress.GetView().transform.parent = _upwardView.transform;
            _loadingProgress.GetView().transform.localPosition += Vector3.up * 1.6f - DialogHelper.GetDefaultForward();
            _loadingProgress.GetView().transform.localScale = Vector3.one * .11f;
        }
        return _loadingProgress;
    }

    public string GetLabelText()
    {
        // Any getter or setter here creates the label if it does not exist yet.
        return GetLoadingProgress().GetKey();
    }

    public void SetLabelText(string value)
    {
        GetLoadingProgress().SetProgress(value);
    }

    public int GetIconIndex()
    {
        return GetLoadingProgress().GetSpriteView().Index;
    }

    /// <summary>
    /// The sprite index is set first, then a guild coat of arms, when present, replaces the label
    /// content. UpdatePointer is called so the camp and feedback icons pick up the new index
    /// through GetIconIndex.
    /// </summary>
    public void SetIconIndex(int value)
    {
        GetLoadingProgress().GetSpriteView().Index = value;
        if (_modelInfo.GuildCoA != null)
            GetLoadingProgress().SetProgress(_modelInfo.GuildCoA);

        UpdatePointer();
    }

    public IBattleUnit GetArmyUnit()
    {
        return _modelInfo;
    }

    public GameObject GetRootObject()
    {
        return _upwardView;
    }

    public bool IsEmitterEnabled()
    {
        return _ammoEmitter != null && _ammoEmitter.enabled;
    }

    public void SetEmitterEnabled(bool value)
    {
        if (_ammoEmitter != null)
        {
            _ammoEmitter.enabled = value;
        }
    }

    public SpriteRenderer GetBodyRenderer()
    {
        SpriteRenderer uFoo = null;
        // The renderer is searched by tag on every call. The result is null when there is no
        // tagged child or the child has no SpriteRenderer.
        var sFoo = MineriaExtensions.FindChildByTag(_upwardView, MessageFactory.LookupString(1648958564));
        if (sFoo != null)
        {
            uFoo = sFoo.GetComponent<SpriteRenderer>();
        }
        return uFoo;
    }

    /// <summary>
    /// Reads the stored direction and negates it when the sprite is mirrored by a negative x scale,
    /// which recovers the signed angle. For example, ApplyFacing(-135) in orientation mode 1 stores
    /// 135 with scale x negative, and this returns -135.
    /// </summary>
    public float GetAnimatorDirection()
    {
        float direction = 0;
        if (_animator != null)
        {
            direction = _animator.GetFloat(MessageFactory.LookupString(1648958498));
            if (_animator.transform.localScale.x < 0)
                direction *= -1;
        }
        return direction;
    }

    /// <summary>
    /// Sets the Unit's Orientation
    /// </summary>
    /// <param name="angle">the angle of the orientation</param>
    public void ApplyFacing(float angle)
    {
        // There are three modes. Mode -1 stores the signed angle and never mirrors the sprite.
        // Modes 1 and 0 store only the magnitude (positive or negative), and express the side by
        // flipping the sprite's x scale.
        if (_animator != null)
        {
            switch (_modelInfo.ArmyViewInfo.SpriteDefaultOrientation)
            {
                case -1:
                    _animator.SetFloat(MessageFactory.LookupString(1648958498), angle);
                    break;
                case 1:
                    {
                        _animator.SetFloat(MessageFactory.LookupString(1648958498), Math.Abs(angle));

                        // The absolute value of the current scale is taken so that a previous flip
                        // does not compound. The new sign comes only from the angle.
                        var sOriginalScale = Math.Abs(_animator.transform.localScale.x);

                        _animator.transform.localScale = new Vector3(sOriginalScale * (angle >= 0 ? 1 : -1), _animator.transform.localScale.y, _animator.transform.localScale.z);

                        _animator.transform.localPosition = _originalSpritePos;

                        if (angle < 0)
                        {
                            var initialPivotFoo = _upwardView.transform.position;
                            var pointStatDistanceFromPivoth = _animator.transform.position - initialPivotFoo;

                            // Swaps the x and z parts of the animator's world offset from the root
                            // pivot and keeps y, which mirrors the offset across the x = z
                            // diagonal to match the flipped sprite. For example, an offset of
                            // (0.2, 1, 0.5) becomes (0.5, 1, 0.2).
                            _animator.transform.position = new Vector3(initialPivotFoo.x + pointStatDistanceFromPivoth.z, initialPivotFoo.y + pointStatDistanceFromPivoth.y, initialPivotFoo.z + pointStatDistanceFromPivoth.x);
                        }
                    }
                    break;
                case 0:
                    {
                        _animator.SetFloat(MessageFactory.LookupString(1648958498), Math.Abs(angle) * (-1));

                        var sOriginalScale = Math.Abs(_animator.transform.localScale.x);

                        // Mode 0 is the inverse of mode 1. A non-negative angle flips the sprite,
                        // so the offset swap below happens for angle >= 0.
                        _animator.transform.localScale = new Vector3(sOriginalScale * (angle >= 0 ? -1 : 1), _animator.transform.localScale.y, _animator.transform.localScale.z);

                        _animator.transform.localPosition = _originalSpritePos;

                        if (angle >= 0)
                        {
                            var initialPivotFoo = _upwardView.transform.position;
                            var pointStatDistanceFromPivoth = _animator.transform.position - initialPivotFoo;

                            _animator.transform.position = new Vector3(initialPivotFoo.x + pointStatDistanceFromPivoth.z, initialPivotFoo.y + pointStatDistanceFromPivoth.y, initialPivotFoo.z + pointStatDistanceFromPivoth.x);
                        }
                    }
                    break;
            }

            // The rotator receives the recovered signed direction plus 45. For example, a facing
            // of -135 gives a rotation of -90.
            if (_directionSmoothRotate != null)
                _directionSmoothRotate.Rotation = GetAnimatorDirection() + 45;
        }
    }

    protected int GetUnitTag()
    {
        // Falls back to tag 4 when the model is not an IUnitRecord. When _canBeIdle is true, the
        // tag is passed through ArmyUnit.MirrorSide before it is returned.
        var tag = 4;

        var entity = _modelInfo as IUnitRecord;
        if (entity != null) tag = entity.UnitTag;

        int color;
        if (_canBeIdle)
            color = ArmyUnit.MirrorSide(tag);
        else
            color = tag;

        return color;
    }

    public static IEnumerator CreatePreloader(List<GridCell> list, ILoadingProgress loadingProgress, float to)
    {
        // Progress and Target are first aligned to the larger of the two. Each step then
        // instantiates one prefab, advances progress by linear interpolation, waits one frame and
        // releases the prefab. For example, a start of 0.2, a target of 0.6 and 4 cells give 0.2,
        // 0.3, 0.4 and 0.5; the value `to` itself is never set inside the loop. An empty list only
        // performs the alignment.
        loadingProgress.Progress = loadingProgress.Target = Math.Max(loadingProgress.Progress, loadingProgress.Target);
        var startProgress = loadingProgress.Progress;
        for (var count = 0; count < list.Count; count++)
        {
            var calcView = PrefabUtils.LoadInstance(list[count].ArmyViewInfo.PrefabName);
            loadingProgress.Progress = Mathf.Lerp(startProgress, to, (float)count / list.Count);
            yield return null;
            PrefabUtils.ReleaseObject(ref calcView);
        }
    }

    /// <summary>
    /// Builds a static preview that is not linked to any model: the animator is disabled, the body
    /// is made half transparent and the joint sprite is tinted. The returned object belongs to the
    /// caller.
    /// </summary>
    public static GameObject CreatePreviewObject(GridCell modelInfo, Transform parent, float scale, Color color)
    {
        var upwardView = PrefabUtils.LoadInstance(modelInfo.ArmyViewInfo.PrefabName);

        upwardView.transform.parent = parent;

        // The preview scale multiplies both size and offset, just like the constructor. For
        // example, ArmyViewInfo.Scale 2 and scale 0.5 leave the prefab unchanged.
        upwardView.transform.localScale *= modelInfo.ArmyViewInfo.Scale * scale;
        upwardView.transform.localPosition *= modelInfo.ArmyViewInfo.Scale * scale;
        //Disable Animation
        var animator = MineriaExtensions.FindChildComponentByTag<Animator>(upwardView, MessageFactory.LookupString(1648958564));
        if (animator != null)
        {
            animator.enabled = false;
        }

        //Color Sprite
        var spriteRenderer = MineriaExtensions.FindChildComponentByTag<SpriteRenderer>(upwardView, MessageFactory.LookupString(1648958564));
        if (spriteRenderer != null)
        {
            var cor = spriteRenderer.color;
            cor.a = .5f;
            spriteRenderer.color = cor;
        }

        spriteRenderer = MineriaExtensions.GetChild<SpriteRenderer>(upwardView, MessageFactory.LookupString(1648936530));
        if (spriteRenderer != null)
        {
            spriteRenderer.color = color;
        }

        return upwardView;
    }

    public void UpdateOwnerColor()
    {
        // Does nothing until the label has been created. Owners other than Ally, Army and Enemy
        // get the cream color.
        if (_loadingProgress != null)
        {
            if (_modelInfo.OwnerType == OwnerKind.Ally)
            {
                _loadingProgress.SetColor(DialogHelper.GetGreenColor());
            }
            else if (_modelInfo.OwnerType == OwnerKind.Army)
            {
                _loadingProgress.SetColor(DialogHelper.GetBlueColor());
            }
            else if (_modelInfo.OwnerType == OwnerKind.Enemy)
            {
                _loadingProgress.SetColor(DialogHelper.GetRedColor());
            }
            else
            {
                _loadingProgress.SetColor(DialogHelper.GetCreamColor());
            }
            // The label is visible only while the unit's action is something other than Idle.
            _loadingProgress.GetView().SetActive(_modelInfo != null && !(_modelInfo.Action == UnitAction.Idle));
        }
    }

    private void CreateCampView()
    {
        // Created once. Its parent is the root's parent rather than the root itself, so it stays
        // visible when UpdatePointer deactivates the root in the idle camp branch. Owners not
        // listed in the switch keep the default prefab.
        if (_pointStatImage == null)
        {
            string prefabName = MessageFactory.LookupString(1648959442);
            switch (_modelInfo.OwnerType)
            {
                case OwnerKind.Ally:
                    prefabName = MessageFactory.LookupString(1648959475);
                    break;
                case OwnerKind.Army:
                    prefabName = MessageFactory.LookupString(1648959384);
                    break;
                case OwnerKind.Enemy:
                    prefabName = MessageFactory.LookupString(1648959422);
                    break;
            }
            _pointStatImage = PrefabUtils.LoadInstance(prefabName);
            _pointStatImage.transform.parent = _upwardView.transform.parent;
            _pointStatImage.SetActive(false);
        }
    }

    private void UpdateCentroid()
    {
        // Buildings use their grid position expressed in root local space. Units override it with
        // the center of their top-level renderer bounds when there is one.
        _centroidPos = _upwardView.transform.InverseTransformPoint(CoordinateHelper.ToIso((Vector2)((IPositioned)_modelInfo).Position));
        if (!StatHelper.IsBuilding(_modelInfo))
        {
            Renderer topRenderer = MineriaExtensions.GetTopLevelRenderer(_upwardView);
            if (topRenderer != null)
                _centroidPos = _upwardView.transform.InverseTransformPoint(topRenderer.bounds.center);
        }
    }

    private void UpdateUpwardView()
    {
        // Only units with a positive amount get a count label. It is placed diagonally 1.8 cells
        // out on x and z, at the top of the root's bounds, and released 1.5 seconds later by
        // OnUpwardAmountChange.
        if (!StatHelper.IsBuilding(_modelInfo) && _modelInfo.UnitAmount > 0)
        {
            var scale = 2;

            _amountView = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959301));

            _amountView.transform.position = new Vector3(
                _upwardView.transform.position.x + CoordinateHelper.CellSize * scale * 0.9f,
                MineriaExtensions.GetOutermostRendererBounds(_upwardView).max.y,
                _upwardView.transform.position.z + CoordinateHelper.CellSize * scale * 0.9f);

            _amountView.transform.parent = _upwardView.transform;

            _amountView.GetComponent<TextMesh>().text = string.Format(MessageFactory.LookupString(1648935681), _modelInfo.UnitAmount);
            // The same text is written to a child TextMesh as well as the main one.
            MineriaExtensions.GetChild<TextMesh>(_amountView, MessageFactory.LookupString(1648893357)).text = string.Format(MessageFactory.LookupString(1648935681), _modelInfo.UnitAmount);

            UpdateManager.BeginInvoke(OnUpwardAmountChange, 1.5f);
        }
    }

    private void UpdateHealthView()
    {
        // Only tags 1 and 2 select a key. Any other tag leaves the current animation state as it
        // is.
        switch (GetUnitTag())
        {
            case 1:
                {
                    SetAnimationState(MessageFactory.LookupString(1648935923));
                    break;
                }
            case 2:
                {
                    SetAnimationState(MessageFactory.LookupString(1648959331));
                    break;
                }
        }
    }

    private void SetSelectedHealthViewColor()
    {
        // The low-health key applies only to tag 1. For tag 2, RefreshHealthBar ends up calling
        // UpdateHealthView, which keeps the tag 2 key.
        if (GetUnitTag() == 1 && !IsDisposed)
            SetAnimationState(MessageFactory.LookupString(1648959233));
    }

    private void UpdateNameView(string key)
    {
        // Runs only after SetAnimationState has changed the key, and only while the view is not
        // disposed.
        if (IsDisposed)
            return;

        var aFoo = _idleView;
        if (key != null)
        {
            // The first bar uses the building's TileSize, or 2 for units. Later bars copy the size
            // of the bar they replace, and each new bar starts hidden.
            if (aFoo == null)
            {
                int ownerCoAType;
                if (StatHelper.IsBuilding(_modelInfo))
                    ownerCoAType = _modelInfo.ArmyUnitInfo.TileSize;
                else
                    ownerCoAType = 2;
                _idleView = new HealthBar(_upwardView, key, ownerCoAType);
            }
            else
                _idleView = new HealthBar(_upwardView, key, aFoo.GetSize());
            _idleView.GetView().SetActive(false);
        }

        // The old bar is released only after its size has been read for the replacement.
        PrefabUtils.ReleaseObject(ref aFoo);

        if (!StatHelper.IsBuilding(_modelInfo) && _idleView != null)
        {
            // The text shows at least 1, even when AliveUnitAmount is 0.
            _idleView.SetText(string.Format(MessageFactory.LookupString(1648935681),
                                            Math.Max(1, _modelInfo.AliveUnitAmount).ToString()));
        }
    }

    private void UpdateResourcesView()
    {
        if (_resourcesView != null && StatHelper.IsBuilding(_modelInfo) && _modelInfo.BuildingData != null && _modelInfo.BuildingData.ResourceCarry != null)
        {
            // The value -1 marks a unit type with no mapped resource, which skips the update. A
            // Capacity of 0 is skipped as well, so no division by zero occurs.
            long actualResourceValue = -1;

            switch (_modelInfo.UnitType)
            {
                case 3:
                    actualResourceValue = _modelInfo.BuildingData.ResourceCarry.Crystal;
                    break;
                case 4:
                    actualResourceValue = _modelInfo.BuildingData.ResourceCarry.Mithril;
                    break;
                case 18:
                    actualResourceValue = _modelInfo.BuildingData.ResourceCarry.Gold;
                    break;
            }

            if (actualResourceValue >= 0 && _modelInfo.Capacity > 0)
            {
                // Maps the fill ratio to a sprite index: 10 of 100 gives 0.10 and index -1, 50 of
                // 100 gives 0.50 and index 1, 90 of 100 gives 0.90 and index 2, and a full or
                // overfull store gives index 3.
                float resourcePerCapacity = (float)actualResourceValue / (float)_modelInfo.Capacity;
                if (resourcePerCapacity < 0.12f)
                    _resourcesView.Index = -1;
                else if (resourcePerCapacity < 0.45f)
                    _resourcesView.Index = 0;
                else if (resourcePerCapacity < 0.78f)
                    _resourcesView.Index = 1;
                else if (resourcePerCapacity < 1f)
                    _resourcesView.Index = 2;
                else
                    _resourcesView.Index = 3;
            }
        }
    }

    private void UpdateLoadingCircleView()
    {
        if (!_isDisposed && _modelInfo != null)
        {
            // The circle is created at most once while the flag is on, and released as soon as the
            // flag turns off.
            if (_modelInfo.ShowLoadingCircle && _loadingCircleView == null)
            {
                _loadingCircleView = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959290));
                _loadingCircleView.transform.parent = _upwardView.transform;
                _loadingCircleView.transform.localPosition = new Vector3(0, 0, 0.01f);
                _loadingCircleView.transform.localScale = Vector3.one * 1.5f;
            }
            else if (!_modelInfo.ShowLoadingCircle && _loadingCircleView != null)
            {
                PrefabUtils.ReleaseObject(ref _loadingCircleView);
            }
        }
    }

    public void UpdateOwnerTint()
    {
        var spriteRendered = MineriaExtensions.GetChild<SpriteRenderer>(_upwardView, MessageFactory.LookupString(1648936530));

        if (spriteRendered != null)
        {
            // The tint object is reactivated first so that a unit which was Hidden earlier shows
            // again when its owner changes.
            spriteRendered.gameObject.SetActive(true);
            switch (_modelInfo.OwnerType)
            {
                case OwnerKind.NotDefinedOwner:
                case OwnerKind.Unknown:
                    {
                        Color32 color = DialogHelper.GetCreamColor();
                        color.a = 180;
                        spriteRendered.color = color;
                        break;
                    }
                case OwnerKind.Ally:
                    {
                        // Ally and Enemy use the same pair of colors, swapped when _canBeIdle is
                        // true, so each side sees its own units in the same color.
                        spriteRendered.color = (_canBeIdle
                                                ? new Color32(164, 0, 0, 255)
                                                : new Color32(100, 225, 60, 255));
                        break;
                    }
                case OwnerKind.Army:
                    {
                        spriteRendered.color = new Color32(100, 200, 255, 255);
                        break;
                    }
                case OwnerKind.Enemy:
                    {
                        spriteRendered.color = (_canBeIdle
                                                ? new Color32(100, 225, 60, 255)
                                                : new Color32(164, 0, 0, 255));
                        break;
                    }
                case OwnerKind.Hidden:
                    {
                        spriteRendered.gameObject.SetActive(false);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Wraps the event and this view in an UpdateCallbackScope and queues its Run through
    /// UpdateManager instead of handling the event directly.
    /// </summary>
    private void OnUnitEvent(IBattleUnit unit, IAttackEvent changeInfo)
    {
        UpdateManager.BeginInvoke(new UpdateCallbackScope { changeInfo = changeInfo, owner = this }.Run);
    }

    protected override void _DisposeInternal()
    {
        if (_upwardView != null)
        {
            // Converts the centroid to world space while the root still exists, so GetPosition
            // keeps working after disposal.
            _centroidPos = _upwardView.transform.TransformPoint(_centroidPos);
            var moveTowards = _upwardView.GetComponent<MoveTowards>();
            if (moveTowards != null)
            {
                // Removes the arrival handler and stops movement before the root is released.
                moveTowards.OnArrival -= OnMoveTowardsArrival;
                moveTowards.enabled = false;
            }
            PrefabUtils.ReleaseObject(ref _upwardView);
        }

        PrefabUtils.ReleaseObject(ref _feedbackStat);
        PrefabUtils.ReleaseObject(ref _amountView);
        PrefabUtils.ReleaseObject(ref _upgradingView);

        PrefabUtils.ReleaseObject(ref _selectedAura);
        PrefabUtils.ReleaseObject(ref _idleView);
        PrefabUtils.ReleaseObject(ref _loadingProgress);

        PrefabUtils.ReleaseObject(ref _pointStatImage);
        PrefabUtils.ReleaseObject(ref _loadingCircleView);
        // Removes the same two handlers that the constructor added.
        if (_modelInfo != null)
        {
            _modelInfo.PropertyChanged -= ModelObjectPropertyChanged;
            _modelInfo.Unsubscribe(new UnitEventHandler(OnUnitEvent));
        }

        _attackingView = null;
        _observedProperties = null;
        _placementProvider = null;
        _loadingProgressBattlePic = null;
        _loadingProgressCampPic = null;
    }

    private void OnShieldChanged()
    {
        if (_modelInfo.IsShielded)
            ShowShield();
        else
            HideShield();
    }

    private void UpdateWithPropertyChanges()
    {
        // Drains the pending names once per call. Each test below is independent, so several
        // refresh methods can run in one pass. The pointer test accepts either of two names.
        if (!IsDisposed)
        {
            var propertyName = GetObservedProperties();

            if (propertyName != null)
            {
                if (propertyName.Contains(MessageFactory.LookupString(1648974797)))
                {
                    OnShieldChanged();
                }
                if (propertyName.Contains(MessageFactory.LookupString(1648895502), MessageFactory.LookupString(1648973414)))
                {
                    UpdatePointer();
                }
                if (propertyName.Contains(MessageFactory.LookupString(1648974249)))
                {
                    UpdateIsSelected();
                }
                if (propertyName.Contains(MessageFactory.LookupString(1648947209)))
                {
                    RefreshHealthBar();
                }
                // Damage on a visible unit health bar flashes the text red. RefreshHealthBar runs
                // 0.2 seconds later through OnStringChanged and sets the text back to white.
                if (propertyName.Contains(MessageFactory.LookupString(1648974844)) && _idleView != null && _idleView.GetView().activeSelf && !StatHelper.IsBuilding(_modelInfo))
                {
                    _idleView.SetColor(Color.red);
                    UpdateManager.BeginInvoke(OnStringChanged, .2f);
                }
                // Each of the three resource changes on a building plays its own hit effect and
                // then recomputes the fill sprite.
                if (propertyName.Contains(MessageFactory.LookupString(1648915867)))
                {
                    ShowHitEffect(12);
                    UpdateResourcesView();
                }
                if (propertyName.Contains(MessageFactory.LookupString(1648915853)))
                {
                    ShowHitEffect(13);
                    UpdateResourcesView();
                }
                if (propertyName.Contains(MessageFactory.LookupString(1648915903)))
                {
                    ShowHitEffect(14);
                    UpdateResourcesView();
                }
                if (propertyName.Contains(MessageFactory.LookupString(1648941299)))
                {
                    ShowOpponentExplosion();
                }
                if (propertyName.Contains(MessageFactory.LookupString(1648974232)))
                {
                    UpdateLoadingCircleView();
                }
            }
        }
    }

    private PropertyNameCollection GetObservedProperties()
    {
        PropertyNameCollection observedProperties = null;
        // The unlocked null check skips taking the lock when nothing is pending. The swap inside
        // the lock hands the whole collection to one caller, and any change that arrives
        // afterwards starts a new collection.
        if (_observedProperties != null)
        {
            lock (this)
            {
                observedProperties = _observedProperties;
                _observedProperties = null;
            }
        }
        return observedProperties;
    }

    private void ModelObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Every notification queues its own callback. When a burst is merged, the first callback
        // drains all of it and the later callbacks find null and do nothing.
        var observedProperties = new PropertyNameCollection(e);
        lock (this)
        {
            if (_observedProperties != null)
                _observedProperties.Merge(observedProperties);
            else
                _observedProperties = observedProperties;
        }

        UpdateManager.BeginInvoke(OnPropertiesChanged);
    }

    private void RefreshHealthBar()
    {
        // Releases the unit count label first so it does not overlap the bar. The ratio stays 0
        // when no units are alive.
        if (!_isDisposed && _idleView != null)
        {
            PrefabUtils.ReleaseObject(ref _amountView);
            float healthRatio = 0f;
            if (_modelInfo.AliveUnitAmount > 0)
                healthRatio = (float)(_modelInfo.Health / _modelInfo.ArmyUnitInfo.UnitHealth);

            // Below 0.3 the low-health key is chosen. Changing the key replaces _idleView with a
            // new hidden bar, so the slider value and activation below are applied to the current
            // bar.
            if (healthRatio < 0.3f)
                SetSelectedHealthViewColor();
            else
                UpdateHealthView();

            _idleView.GetSlider().Value = healthRatio;
            _idleView.GetView().SetActive(true);
            // Recording the time restarts the 1.5 second delay used by HideHealthBarIfIdle.
            _healthShownTime = Time.time;
            if (!StatHelper.IsBuilding(_modelInfo))
            {
                _idleView.SetText(string.Format(MessageFactory.LookupString(1648935681),
                                                Math.Max(1, _modelInfo.AliveUnitAmount).ToString()));
                _idleView.SetColor(Color.white);
            }
        }
    }

    private void ShowOpponentExplosion()
    {
        if (!_opponentExplosionShown && _modelInfo.Opponent != null)
        {
            // The flag is set even when the opponent is not a building, so a later building
            // opponent produces no effect.
            _opponentExplosionShown = true;
            if (StatHelper.IsBuilding(_modelInfo.Opponent))
                ExplosionView.NotifyExplosion(CoordinateHelper.ToIso((Vector2)((IPositioned)_modelInfo.Opponent).Position), EventSchedule.Current.GetEffectName(16),
                                              AmmoEmitter.AmmoPool, _upwardView.transform.parent);
        }
    }

    private void ShowHitEffect(int effectIndex)
    {
        // The effect plays only for buildings, 2.5 units above the root origin in local space.
        if (StatHelper.IsBuilding(_modelInfo))
            ExplosionView.NotifyExplosion(_upwardView.transform.TransformPoint(new Vector3(0f, 2.5f, 0f)), EventSchedule.Current.GetEffectName(effectIndex),
                                          AmmoEmitter.AmmoPool, _upwardView.transform.parent);
    }

    private void ScheduleHealthBarHide()
    {
        // Rechecks after 1.5 seconds. For example, a bar refreshed at t=10.0 and checked at t=11.0
        // has been shown for only 1.0, so another check is scheduled, which hides the bar.
        if (_idleView != null)
            UpdateManager.BeginInvoke(HideHealthBarIfIdle, 1.5f);
    }

    private void UpdateIsSelected()
    {
        // The ring is created once and only toggled afterwards. The sound plays each time this
        // runs while the unit is selected.
        if (_modelInfo.IsSelected)
        {
            if (_selectedAura == null)
                _selectedAura = new SelectionRingHost(_upwardView.transform);
            _selectedAura.GetView().SetActive(true);
            AudioManager.PlaySound(MessageFactory.LookupString(1648959185));
        }
        else if (_selectedAura != null)
        {
            _selectedAura.GetView().SetActive(false);
        }
    }

    private void UpdatePosition()
    {
        // The root and the upgrading view share the same grid position, each with its own base
        // offset.
        _upwardView.transform.localPosition = CoordinateHelper.ToIso((Vector2)((IPositioned)_modelInfo).Position) + _originalPos;
        if (_upgradingView != null)
            _upgradingView.transform.localPosition = CoordinateHelper.ToIso((Vector2)((IPositioned)_modelInfo).Position) + _originalUpgradePos;
    }

    private void ShowShield()
    {
        // Turning the shield on also tints the body. HideShield restores the body to white.
        if (!IsDisposed && _shieldView != null)
        {
            _shieldView.SetActive(true);
            _shieldView.GetComponent<Animator>().Play(MessageFactory.LookupString(1648958491));

            GetBodyRenderer().color = DialogHelper.GetRedOrangeColor();
        }
    }

    private void HideShield()
    {
        if (!IsDisposed && _shieldView != null)
        {
            // The burst effect plays only when the shield was actually visible, so repeated hide
            // calls stay silent.
            if (_shieldView.activeSelf)
                ExplosionView.SingleShot(CoordinateHelper.ToIso((Vector2)((IPositioned)_modelInfo).Position), EventSchedule.Current.GetEffectName(26),
                                         _upwardView.transform.parent);

            _shieldView.SetActive(false);

            GetBodyRenderer().color = Color.white;
        }
    }

    void ChangeGuildViewsSortingLayer(GameObject upView, int layer)
    {
        // Sets sortingOrder, not the sorting layer, on every active SpriteRenderer under the
        // object.
        var vSprites = upView.GetComponentsInChildren<SpriteRenderer>();
        if (vSprites != null)
        {
            for (var i = 0; i < vSprites.Length; i++)
            {
                vSprites[i].sortingOrder = layer;
            }
        }
    }

    private void UpdatePointer()
    {
        // Both indicators are hidden first, and only the branch for the current action shows them
        // again.
        if (_pointStatImage != null)
        {
            _pointStatImage.SetActive(false);
        }
        if (_feedbackStat != null)
        {
            _feedbackStat.SetActive(false);
        }
        switch (_modelInfo.Action)
        {
            case UnitAction.Idle:

                if (_modelInfo.ShowArmyCampOnIdle)
                {
                    // In camp mode the root is hidden and the camp image stands in for it. The
                    // image is placed at the grid position shifted 0.1 cell on x and z, and it
                    // copies the root's scale.
                    _upwardView.SetActive(false);
                    CreateCampView();

                    _pointStatImage.SetActive(true);
                    _pointStatImage.transform.localScale = _upwardView.transform.localScale;
                    _pointStatImage.transform.localPosition = CoordinateHelper.ToIso((Vector2)((IPositioned)_modelInfo).Position) + new Vector3(0.1f * CoordinateHelper.CellSize, 0, 0.1f * CoordinateHelper.CellSize);

                    var textOnFeedbackStat = MineriaExtensions.GetChild<UISpriteArray>(_pointStatImage, MessageFactory.LookupString(1648891477));
                    textOnFeedbackStat.gameObject.SetActive(true);
                    // A guild coat of arms replaces the sprite. Otherwise the sprite uses the
                    // label's icon index, and GetIconIndex creates the label if needed.
                    if (_modelInfo.GuildCoA != null)
                    {
                        textOnFeedbackStat.GetComponent<SpriteRenderer>().enabled = false;
                        if (_loadingProgressCampPic == null)
                            _loadingProgressCampPic = new CoaDisplay(textOnFeedbackStat.transform);
                        _loadingProgressCampPic.GetView().transform.localScale = Vector3.one * 0.3f;
                        _loadingProgressCampPic.SetCoa(_modelInfo.GuildCoA);
                        ChangeGuildViewsSortingLayer(textOnFeedbackStat.gameObject, 5);
                    }
                    else
                    {
                        textOnFeedbackStat.GetComponent<SpriteRenderer>().enabled = true;
                        textOnFeedbackStat.Index = GetIconIndex();
                    }

                }
                else
                {
                    _upwardView.SetActive(true);
                    // Outside camp mode the feedback icon is shown only when it exists and the
                    // label has already been created.
                    if (_feedbackStat != null && _loadingProgress != null)
                    {
                        _feedbackStat.SetActive(true);
                        if (_modelInfo.GuildCoA != null)
                        {
                            _feedbackStat.GetComponent<SpriteRenderer>().enabled = false;
                            if (_loadingProgressBattlePic == null)
                                _loadingProgressBattlePic = new CoaDisplay(_feedbackStat.transform);
                            _loadingProgressBattlePic.GetView().transform.localScale = Vector3.one * 0.3f;
                            _loadingProgressBattlePic.SetCoa(_modelInfo.GuildCoA);
                            ChangeGuildViewsSortingLayer(_feedbackStat.gameObject, 5);
                        }
                        else
                        {
                            _feedbackStat.GetComponent<SpriteRenderer>().enabled = true;
                            _feedbackStat.GetComponent<UISpriteArray>().Index = GetIconIndex();
                        }
                    }
                }
                UpdateAnimationView();
                break;
            case UnitAction.Walk:
                _upwardView.SetActive(true);
                CreateMovementView();
                break;
            case UnitAction.Attack:
                _upwardView.SetActive(true);
                UpdateAnimationView();
                break;
            case UnitAction.Spying:
                _upwardView.SetActive(false);
                break;
        }

        UpdateOwnerColor();

        // The animator is driven only while the root is active in the hierarchy, so the Spying and
        // camp branches leave it untouched. The action's integer value is passed to the animator.
        if (_animator != null && _upwardView.activeInHierarchy)
        {
            //Atualiza a Animacao dependendo da acao
            _animator.SetInteger(MessageFactory.LookupString(1648895502), (int)_modelInfo.Action);
            if (_modelInfo.Action == UnitAction.Idle && _isEnemySelected)
            {
                _animator.enabled = false;
            }
            else
            {
                _animator.enabled = true;
            }

            if (_attackingView != null)
            {
                if (_modelInfo.Action == UnitAction.Attack)
                {
                    // The attacking view is enabled after 0.5 seconds, and only if the unit is
                    // still attacking by then.
                    UpdateManager.BeginInvoke(UpdateAttackingViewActivation, 0.5f);
                }
                else
                {
                    _attackingView.SetActive(false);
                }
            }
        }
    }

    private void UpdateAnimationView()
    {
        // Stops any running movement when the unit becomes Idle or starts attacking.
        var moveTowards = _upwardView.GetComponent<MoveTowards>();
        if (moveTowards != null)
        {
            moveTowards.enabled = false;
        }
    }

    private void CreateMovementView()
    {
        // The component and its arrival handler are added once and reused on later walks.
        var moveTowards = _upwardView.GetComponent<MoveTowards>();
        if (moveTowards == null)
        {
            moveTowards = _upwardView.AddComponent<MoveTowards>();
            moveTowards.OnArrival += OnMoveTowardsArrival;
        }
        // The target uses the same _originalPos offset as UpdatePosition, so the unit arrives
        // where UpdatePosition would place it.
        moveTowards.MoveTo(_originalPos + CoordinateHelper.ToIso((Vector2)_modelInfo.Target.Position), _modelInfo.ArrivalTime);
        OrientateToTarget();
    }

    private void OnMoveTowardsArrival()
    {
        _modelInfo.Unsubscribe();
    }

    private void OrientateToTarget()
    {
        OrientateToTarget((Vector2)_modelInfo.Target.Position);
    }

    private void OrientateToTarget(Vector2 t)
    {
        // The direction runs from the target toward the unit. A zero vector, where the target
        // shares the unit's position, leaves the facing unchanged.
        var q = (Vector2)((IPositioned)_modelInfo).Position - t;
        if (q != Vector2.zero)
            ApplyFacing(DimensionHelper.ToAngle(q));
    }

    private void OnUpwardAmountChange()
    {
        // Queued by UpdateUpwardView. The disposed check covers a callback that runs after
        // disposal.
        if (!_isDisposed)
        {
            PrefabUtils.ReleaseObject(ref _amountView);
        }
    }

    private void OnStringChanged()
    {
        RefreshHealthBar();
    }

    private void OnPropertiesChanged()
    {
        UpdateWithPropertyChanges();
    }

    private void HideHealthBarIfIdle()
    {
        if (!_isDisposed && _idleView != null)
        {
            if (Time.time - _healthShownTime >= 1.5f)
                _idleView.GetView().SetActive(false);
            else
                ScheduleHealthBarHide();
        }
    }

    private void UpdateAttackingViewActivation()
    {
        // The bool conversion uses Unity's object check, so a destroyed view counts as false.
        if (!_isDisposed && (bool)_attackingView)
        {
            _attackingView.SetActive(_modelInfo.Action == UnitAction.Attack);
        }
    }

    private sealed partial class UpdateCallbackScope
    {
        /// <summary>
        /// The event that Run handles on the update queue, together with the view that raised it.
        /// </summary>
        internal IAttackEvent changeInfo;
        internal ArmyView2 owner;

        private sealed class NestedCallbackScope
        {
            internal IPlacement view;
            internal Vector3 offset;
            internal UpdateCallbackScope scope;
        }
    }
}
