/*
 * Builds and keeps up to date the Unity scene objects that show one building model: the main view
 * prefab or a tile-size marker, a construction prefab, level label, spy marker, boost effect,
 * action buttons, status widgets and a troop group. The constructor subscribes to the building's
 * property and change events and then calls BuildView. OnBuildingPropertyChanged and
 * OnSlotPropertyChanged route each change to the matching Update method by the changed property
 * names, and some names rebuild the whole view. Every position comes from the building's X and Y
 * times CellWorldSize, plus offsets captured when each prefab loads. Harvest results go through
 * OnBuildingChanged, which can set storageFull on this view and on the other views of the same
 * type in the shared buildings collection. Disposal unregisters the update callback, releases the
 * objects and detaches the handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;
using System;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Utils;

/// <summary>
/// Owns the scene objects of one Building and keeps them in step with its events until disposed. It
/// also registers with UpdateManager as an IUpdatable while boosted training runs.
/// </summary>
public sealed class BuildingView : DisposableObject, IUpdatable
{
    private Building building;
    /// <summary>
    /// Local position of the view prefab right after it loads and is scaled. UpdatePositions adds
    /// the building's cell position to it, so the prefab's own pivot offset is kept.
    /// </summary>
    private UnityEngine.Vector3 viewOffset;
    private UnityEngine.GameObject view;
    /// <summary>
    /// Local position of the construction prefab right after it is parented. It is reused as the
    /// base offset each time UpdatePositions moves the construction.
    /// </summary>
    private UnityEngine.Vector3 constructionOffset;
    /// <summary>
    /// Construction prefab shown while the building's state is Upgrading or 2. When BuildView runs
    /// again it is handed to ShrinkAndDestroy rather than released at once.
    /// </summary>
    private UnityEngine.GameObject construction;
    private UnityEngine.GameObject spyMarker;
    private UnityEngine.GameObject groundMarker;
    private UnityEngine.GameObject levelLabel;
    private UnityEngine.GameObject boostEffect;
    private Transform container;
    private SlotInfo slotInfo;
    /// <summary>
    /// Collection of all building views shared with the owner. When storage fills,
    /// OnBuildingChanged walks it to clear the harvest button on the other views of the same
    /// building type.
    /// </summary>
    private System.Collections.Generic.ICollection<BuildingView> buildings;
    private Animator animator;
    private UISpriteArray spriteArray;
    /// <summary>
    /// Child objects whose active state follows IsWorking, or its inverse for types 56 and 57.
    /// BuildView clears the list and refills it for each newly loaded view.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> workingObjects;
    /// <summary>
    /// One shared 3D button used for harvest, repair or heal, depending on the building. Each
    /// Update*Button method releases it before loading a different prefab into prefabLoader.
    /// </summary>
    private UI3DButton actionButton;
    /// <summary>
    /// Loader component on the view that hosts the action button prefab. It is only fetched for
    /// some building types, so the button methods check it for null.
    /// </summary>
    private UIPrefabLoader prefabLoader;
    /// <summary>
    /// Set when a harvest could not store anything. While it is set, UpdateHarvestButton shows no
    /// button, and OnSlotPropertyChanged clears it once the matching storage is no longer full.
    /// </summary>
    private bool storageFull;
    private PlacementPreview placementPreview;
    private ProgressWidget progressWidget;
    private FloatingLabel floatingLabel;
    private HealthBar healthBar;
    /// <summary>
    /// Selection and move overlay. It exists only between SetTroopGroupActive(true) and
    /// SetTroopGroupActive(false) or disposal, and ReleaseView does not release it.
    /// </summary>
    private TroopGroup troopGroup;

    /// <summary>
    /// The building, slot and container must be non-null here, because BuildView reads
    /// building.Info and slotInfo and parents objects to the container right away.
    /// </summary>
    public BuildingView(Building info, SlotInfo village, Transform parent, System.Collections.Generic.ICollection<BuildingView> buildings)
    {
        building = info;
        // These two handlers are the only inputs that drive later updates. _DisposeInternal
        // detaches both with delegates equal to these.
        building.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnBuildingPropertyChanged);
        building.RegisterChangeHandler(new System.EventHandler(this.OnBuildingChanged));

        slotInfo = village;
        container = parent;
        this.buildings = buildings;

        workingObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();

        // Called last, because BuildView needs building, slotInfo, container and workingObjects to
        // be assigned.
        BuildView();
    }

    public Building GetModel()
    {
        return building;
    }

    /// <summary>
    /// Releases the placement preview, progress widget, floating label and health bar, except the
    /// one passed in. This keeps at most one status widget alive, and passing null releases all
    /// four. The sender is compared by reference to each field.
    /// </summary>
    protected void ReleaseExcept(DisposableObject sender)
    {
        if (placementPreview != sender)
        {
            PrefabUtils.ReleaseObject(ref placementPreview);
        }
        if (progressWidget != sender)
        {
            PrefabUtils.ReleaseObject(ref progressWidget);
        }
        if (floatingLabel != sender)
        {
            PrefabUtils.ReleaseObject(ref floatingLabel);
        }
        if (healthBar != sender)
        {
            PrefabUtils.ReleaseObject(ref healthBar);
        }
    }

    /// <summary>
    /// Loads a level label prefab sized for the building's footprint, scales it by
    /// ResourceMultiplier, puts the level number in its TextMesh child, and returns it; it returns
    /// null when no label applies. For example, category 1 with TileSize 6 loads the tile-size-6
    /// prefab, and TileSize 2 matches no case and returns null.
    /// </summary>
    public static UnityEngine.GameObject CreateLevelLabel(Transform parent, BuildingDefinition info, long level)
    {
        UnityEngine.GameObject gameObject = null;
        bool flag = false;
        // Only categories 0, 1, 2 and 5, and category 6 with TypeId 0 or 9, get a label. Any other
        // category leaves flag false and the method returns null.
        switch (info.Category)
        {
            case 0:
            case 1:
            case 2:
            case 5:
                flag = true;
                break;
            case 6:
                switch (info.TypeId)
                {
                    case 0:
                    case 9:
                        flag = true;
                        break;
                }
                break;
        }
        if (flag)
        {
            // The TypeId check then overrides: types 56 and 57 get no label, and type 10 picks its
            // prefab by level instead of tile size. It uses the same two lookups as tile sizes 6
            // and 8/10, so level 11 gets the smaller one and level 12 the larger.
            switch (info.TypeId)
            {
                case 56:
                case 57:
                    flag = false;
                    break;
                case 10:
                    string name;
                    if (level < 12L)
                    {
                        name = MessageFactory.LookupString(1648959163);
                    }
                    else
                    {
                        name = MessageFactory.LookupString(1648959059);
                    }
                    gameObject = PrefabUtils.LoadInstance(name);
                    break;
            }
        }
        if (flag)
        {
            // This is reached only when TypeId 10 did not already load a prefab. Tile sizes 4, 6,
            // 8 and 10 are mapped here, and any other size leaves gameObject null.
            if (gameObject == null)
            {
                switch (info.Model.TileSize)
                {
                    case 4:
                        gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959051));
                        break;
                    case 6:
                        gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959163));
                        break;
                    case 8:
                    case 10:
                        gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959059));
                        break;
                }
            }
            if (gameObject != null)
            {
                // The label is first parented to the grandparent so the ResourceMultiplier scaling
                // is applied in that space. Reparenting to the view then keeps the world pose, so
                // the view's ViewScale is not applied a second time.
                gameObject.transform.parent = parent.parent;
                gameObject.transform.localScale *= ConfigData.Current.ResourceMultiplier;
                gameObject.transform.localPosition *= ConfigData.Current.ResourceMultiplier;
                gameObject.transform.parent = parent;
                TextMesh child = gameObject.GetChild<TextMesh>(MessageFactory.LookupString(1648912454));
                child.text = level.ToString();
            }
        }
        return gameObject;
    }

    /// <summary>
    /// Loads a footprint marker for tile size 4, 6, or 8 and 10, parents it and scales it by
    /// ResourceMultiplier. BuildView passes the model's TileSize as id, and any other value returns
    /// null.
    /// </summary>
    public static UnityEngine.GameObject CreateTypeMarker(Transform parent, int id)
    {
        UnityEngine.GameObject gameObject = null;
        switch (id)
        {
            case 4:
                gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959075));
                break;
            case 6:
                gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958978));
                break;
            case 8:
            case 10:
                gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959013));
                break;
        }
        if (gameObject != null)
        {
            gameObject.transform.parent = parent;
            gameObject.transform.localScale *= ConfigData.Current.ResourceMultiplier;
            gameObject.transform.localPosition *= ConfigData.Current.ResourceMultiplier;
        }
        return gameObject;
    }

    public bool HasTroopGroup()
    {
        // True only while the selection overlay built by SetTroopGroupActive(true) is alive.
        return troopGroup != null;
    }

    /// <summary>
    /// Turning this on creates the troop group and plays the selection feedback. Turning it off
    /// puts the building back to its stored position if the current spot is not placeable, and then
    /// releases the group. Repeat calls with the same value do nothing.
    /// </summary>
    public void SetTroopGroupActive(bool value)
    {
        if (value && troopGroup == null)
        {
            troopGroup = TroopGroup.Create(building.Info.Model.TileSize, view.transform.parent);
            troopGroup.SetPlaceable(slotInfo.IsPlacementValid(building));
            troopGroup.ShowArrows(building.IsMoving);
            TroopGroup group = troopGroup;
            int range;
            // The range shown is half the default attack range, rounded down by integer division;
            // for example, Range 9 shows 4. Type 60 always shows 0.
            if (building.BuildingTypeId != 60L)
            {
                range = building.Info.Model.DefaultAttackInfo.Range / 2;
            }
            else
            {
                range = 0;
            }
            group.ShowRange(range);
            // Subtracting viewOffset from the view position gives the footprint origin. For
            // example, view x = X*CellWorldSize + viewOffset.x leaves X*CellWorldSize, which
            // matches where UpdatePositions puts the troop group.
            troopGroup.GetRoot().transform.localPosition = new UnityEngine.Vector3(view.transform.localPosition.x - viewOffset.x, 0f, view.transform.localPosition.z - viewOffset.z);
            BumpSelection.Bump(view, 0.3f);
            Mineria.Audio.AudioManager.PlaySound(building.Info.Display.huv);
            // Status widgets are refreshed only when the normal view is shown. A view in repair
            // mode has no widgets.
            if (!IsRepairNeeded())
            {
                UpdateStatusWidgets();
            }
            return;
        }
        if (!value && troopGroup != null)
        {
            // Deselecting while the overlay says the spot is invalid puts the building back to its
            // last stored position before the overlay is destroyed.
            if (!troopGroup.IsPlaceable())
            {
                building.RestorePosition();
            }
            PrefabUtils.ReleaseObject(ref troopGroup);
            if (!IsRepairNeeded())
            {
                UpdateStatusWidgets();
            }
        }
    }
    /// <summary>
    /// A building of type 0 that is an emperor city uses a separate prefab. Every other building
    /// uses the prefab name from its display info.
    /// </summary>
    public string GetViewPrefabName()
    {
        if (building.BuildingTypeId == 0L && building.IsEmperorCity)
        {
            return MessageFactory.LookupString(1648958684);
        }
        return building.Info.Display.hus;
    }
    /// <summary>
    /// True only in city mode qal for a damaged building. In that case BuildView shows just the
    /// tile-size marker and the event handlers return early.
    /// </summary>
    public bool IsRepairNeeded()
    {
        return slotInfo.ijo == SlotInfo.CityMode.qal && building.IsDamaged;
    }

    /// <summary>
    /// Runs each tick of group tik while registered. It refreshes the building only while it is
    /// boosted at server time and has troops in training. Otherwise, including after disposal, it
    /// unregisters itself.
    /// </summary>
    public void OnUpdate()
    {
        DateTime now = ServerClock.GetTime();
        if (!IsDisposed && building != null && building.IsBoostedAt(now) && building.TotalTroopsInTraining > 0L)
        {
            building.Refresh(now);
            return;
        }
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.tik);
    }

    /// <summary>
    /// Throws away all current objects and rebuilds them from the building's present state. It is
    /// called from the constructor and when OnBuildingPropertyChanged sees a rebuild-triggering
    /// name. It ends by running every Update method so the new objects match the model.
    /// </summary>
    private void BuildView()
    {
        // The slot handler is removed first and is added again only for some building types below.
        // Without this, each rebuild would add one more subscription.
        if (slotInfo != null)
        {
            slotInfo.PropertyChanged -= new PropertyChangedEventHandler(this.OnSlotPropertyChanged);
        }
        ReleaseView();
        // A building needing repair gets only a tile-size marker (else branch). None of the
        // labels, buttons or effects are created for it.
        if (!IsRepairNeeded())
        {
            this.view = PrefabUtils.LoadInstance(GetViewPrefabName());

            view.transform.parent = container;
            // Scale and local position are both multiplied by ViewScale, so the prefab's pivot
            // offset grows with it. For example, a local x of 1 with ViewScale 1.5 becomes 1.5
            // before it is saved as viewOffset.
            view.transform.localScale *= building.Info.ViewScale;
            view.transform.localPosition *= building.Info.ViewScale;
            viewOffset = view.transform.localPosition;

            // In city mode qal the level label is shown only if the level is visible to a spy. In
            // other modes it is always created, though CreateLevelLabel may still return null.
            if (slotInfo.ijo != SlotInfo.CityMode.qal || building.IsLevelInfoAvailableToSpy)
            {
                levelLabel = CreateLevelLabel(view.transform, building.Info, building.Level);
            }
            workingObjects.Clear();
            // Each building type picks which components of its prefab to drive: an animator, a
            // sprite array, the prefab loader for action buttons, or working objects. The GetChild
            // names must exist in the prefab; a missing Animator child would break case 11, 13 and
            // 15 at animator.enabled.
            switch ((int)building.BuildingTypeId)
            {
                // Types 0, 1, 2, 17, 58, 59 and 61 listen to slot changes, which
                // OnSlotPropertyChanged uses for storage-full and heal updates.
                case 0:
                case 58:
                case 59:
                case 61:
                    {
                        prefabLoader = view.GetComponent<UIPrefabLoader>();
                        if (slotInfo != null)
                        {
                            slotInfo.PropertyChanged += new PropertyChangedEventHandler(this.OnSlotPropertyChanged);
                        }
                        break;
                    }
                case 1:
                    {
                        animator = view.GetChild<Animator>(MessageFactory.LookupString(1648959940));
                        prefabLoader = view.GetComponent<UIPrefabLoader>();
                        if (slotInfo != null)
                        {
                            slotInfo.PropertyChanged += new PropertyChangedEventHandler(this.OnSlotPropertyChanged);
                        }
                        break;
                    }
                case 2:
                    {
                        animator = view.GetChild<Animator>(MessageFactory.LookupString(1648959984));
                        prefabLoader = view.GetComponent<UIPrefabLoader>();
                        if (slotInfo != null)
                        {
                            slotInfo.PropertyChanged += new PropertyChangedEventHandler(this.OnSlotPropertyChanged);
                        }
                        break;
                    }
                case 3:
                case 4:
                case 18:
                    {
                        spriteArray = view.GetComponentInChildren<UISpriteArray>();
                        break;
                    }
                case 7:
                case 10:
                    {
                        spriteArray = view.GetComponent<UISpriteArray>();
                        workingObjects.Add(view.GetChild(MessageFactory.LookupString(1648959997)));
                        break;
                    }
                case 9:
                    {
                        workingObjects.Add(view.GetChild(MessageFactory.LookupString(1648959982)));
                        workingObjects.Add(view.GetChild(MessageFactory.LookupString(1648959873)));
                        break;
                    }
                case 11:
                case 13:
                case 15:
                    {
                        prefabLoader = view.GetComponent<UIPrefabLoader>();
                        animator = view.FindChildComponentByTag<Animator>(MessageFactory.LookupString(1648958564));
                        animator.enabled = true;
                        break;
                    }
                case 12:
                case 14:
                    {
                        prefabLoader = view.GetComponent<UIPrefabLoader>();
                        break;
                    }
                case 17:
                    {
                        spriteArray = view.GetComponent<UISpriteArray>();
                        workingObjects.Add(view.GetChild(MessageFactory.LookupString(1648959997)));
                        prefabLoader = view.GetComponent<UIPrefabLoader>();
                        if (slotInfo != null)
                        {
                            slotInfo.PropertyChanged += new PropertyChangedEventHandler(this.OnSlotPropertyChanged);
                        }
                        break;
                    }
                case 31:
                    {
                        prefabLoader = view.GetComponent<UIPrefabLoader>();
                        spriteArray = view.GetComponentInChildren<UISpriteArray>();
                        break;
                    }
                case 56:
                case 57:
                    {
                        workingObjects.Add(view.GetChild(MessageFactory.LookupString(1648959923)));
                        workingObjects.Add(view.GetChild(MessageFactory.LookupString(1648959907)));
                        workingObjects.Add(view.GetChild(MessageFactory.LookupString(1648959827)));
                        break;
                    }
            }
            // A construction prefab left over from before the rebuild has one child hidden and is
            // handed to ShrinkAndDestroy to animate out. The field is cleared so the code below
            // can create a new one and ReleaseView will not destroy the old one at once.
            if (construction != null)
            {
                construction.FindChildByName(MessageFactory.LookupString(1648959839)).SetActive(false);
                construction.AddComponent<ShrinkAndDestroy>();
                construction = null;
            }
            // The construction prefab is chosen by tile size: 2 and 4 share one prefab, 8 and 10
            // share another, and other sizes get none.
            if (building.State == Structure.StructureState.Upgrading || building.State == 2L)
            {
                switch (building.Info.Model.TileSize)
                {
                    case 2:
                    case 4:
                        {
                            construction = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958628));
                            break;
                        }
                    case 6:
                        {
                            construction = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958593));
                            break;
                        }
                    case 8:
                    case 10:
                        {
                            construction = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648958714));
                            break;
                        }
                }
                if (construction != null)
                {
                    construction.transform.parent = container;
                    constructionOffset = construction.transform.localPosition;
                    // At level 0 the construction stands in for the whole building, so the view is
                    // hidden. At higher levels the view stays and one construction child is hidden
                    // instead.
                    if (building.Level == 0L)
                    {
                        view.SetActive(false);
                    }
                    else
                    {
                        construction.FindChildByName(MessageFactory.LookupString(1648918057)).SetActive(false);
                    }
                }
            }
            // Each of these reads the fields set above, so they must run after the view, label and
            // construction exist. Several of them also end in UpdateStatusWidgets, which calls
            // UpdatePositions and places everything.
            UpdateExtras();
            UpdateSpyMarker();
            UpdateInventorySprite();
            UpdateHarvestButton();
            UpdateHealButton();
            UpdateRepairButton();
            UpdateWorkingState();
            UpdateNextLevelIndicator();
            UpdateBoostEffect();
        }
        else
        {
            // The marker is positioned immediately, because none of the Update methods in the
            // other branch run here.
            view = CreateTypeMarker(container, building.Info.Model.TileSize);
            UpdatePositions(false);
        }
    }
    
    /// <summary>
    /// Called from BuildView and when the boost property changes. While boosted, the effect is
    /// created only if it is missing; when the boost ends it is released.
    /// </summary>
    private void UpdateBoostEffect()
    {
        if (building.IsUnderBoost)
        {
            if (boostEffect == null)
            {
                // The effect is first offset by the tile position under the container, for example
                // X 3 with CellWorldSize 2 gives +6 on x. It is then parented to the view; the world pose is
                // kept, so it follows the view from then on. It is created only once while the
                // boost lasts.
                this.boostEffect = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959819));
                boostEffect.transform.parent = container;
                this.boostEffect.transform.localPosition += new UnityEngine.Vector3((float)building.X * CoordinateHelper.CellWorldSize, 0f, (float)building.Y * CoordinateHelper.CellWorldSize);
                this.boostEffect.transform.parent = view.transform;
                return;
            }
        }
        else
        {
            PrefabUtils.ReleaseObject(ref this.boostEffect);
        }
    }
    
    /// <summary>
    /// The label's child is shown only while IsNextLevelReady is true. Nothing happens when
    /// CreateLevelLabel returned null.
    /// </summary>
    private void UpdateNextLevelIndicator()
    {
        if (levelLabel != null)
        {
            levelLabel.GetChild(MessageFactory.LookupString(1648959843)).SetActive(building.IsNextLevelReady);
        }
    }
    private void UpdateExtras()
    {
    }
    /// <summary>
    /// The marker is always released and then recreated only when the slot is under spy and the
    /// building type is 0. UpdatePositions later copies the view's position onto it.
    /// </summary>
    private void UpdateSpyMarker()
    {
        PrefabUtils.ReleaseObject(ref spyMarker);
        if (slotInfo.IsUnderSpy && building.BuildingTypeId == 0L)
        {
            spyMarker = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648959760));
            spyMarker.transform.parent = container;
        }
    }
    /// <summary>
    /// Drives the weapon animator from WeaponDirection according to the display flag huw. With huw
    /// -1 the raw value is passed. With huw 0 or 1 the magnitude is passed, with sign -1 or +1, and
    /// the sprite is mirrored by the sign of localScale.x. For example, huw 1 with direction -0.4
    /// sets 0.4 and makes scale x negative.
    /// </summary>
    private void UpdateWeaponDirection()
    {
        if (animator != null && animator.gameObject.activeInHierarchy)
        {
            switch (building.Info.Display.huw)
            {
                case -1:
                    {
                        animator.SetFloat(MessageFactory.LookupString(1648958498), building.WeaponDirection);
                        break;
                    }
                case 0:
                    {
                        animator.SetFloat(MessageFactory.LookupString(1648958498), System.Math.Abs(building.WeaponDirection) * -1f);
                        this.animator.transform.localScale = new UnityEngine.Vector3(System.Math.Abs(this.animator.transform.localScale.x) * (float)((building.WeaponDirection >= 0f) ? -1 : 1), this.animator.transform.localScale.y, this.animator.transform.localScale.z);
                        break;
                    }
                case 1:
                    {
                        animator.SetFloat(MessageFactory.LookupString(1648958498), System.Math.Abs(building.WeaponDirection));
                        this.animator.transform.localScale = new UnityEngine.Vector3(System.Math.Abs(this.animator.transform.localScale.x) * (float)((building.WeaponDirection >= 0f) ? 1 : -1), this.animator.transform.localScale.y, this.animator.transform.localScale.z);
                        break;
                    }
            }
            // Types 11 and 13 also fire a trigger after each direction update.
            switch ((int)building.BuildingTypeId)
            {
                case 11:
                case 13:
                    {
                        this.animator.SetTrigger(MessageFactory.LookupString(1648959752));
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Puts the target back at its old position and tweens it over 0.1 seconds to the position
    /// UpdatePositions just set. Without setting from, the tween would start at the new position
    /// and show no motion.
    /// </summary>
    private void AnimateMove(UnityEngine.Vector3 fadeFromPos, GameObject targetToUseForPosOffset)
    {
        UnityEngine.Vector3 localPosition = targetToUseForPosOffset.transform.localPosition;
        targetToUseForPosOffset.transform.localPosition = fadeFromPos;
        TweenPosition tweenPosition = TweenPosition.Begin(targetToUseForPosOffset, 0.1f, localPosition);
        tweenPosition.from = fadeFromPos;
    }
    
    /// <summary>
    /// Places every existing object from the building's cell position. For example, X 3, Y 5 and
    /// CellWorldSize 2 give num 6 and num2 10, and the view goes to (6 + viewOffset.x,
    /// viewOffset.y, 10 + viewOffset.z). With autoMove, each object slides from where it was.
    /// </summary>
    private void UpdatePositions(bool autoMove)
    {
        UnityEngine.Vector3 vector;
        float num = (float)building.X * CoordinateHelper.CellWorldSize;
        float num2 = (float)building.Y * CoordinateHelper.CellWorldSize;
        if (construction != null)
        {
            vector = construction.transform.localPosition;
            construction.transform.localPosition = new UnityEngine.Vector3(num + constructionOffset.x, constructionOffset.y, num2 + constructionOffset.z);
            if (autoMove)
            {
                AnimateMove(vector, this.construction);
            }
        }
        if (view != null)
        {
            // The previous position is saved before the move so AnimateMove can tween from it.
            vector = view.transform.localPosition;
            view.transform.localPosition = new UnityEngine.Vector3(num + viewOffset.x, viewOffset.y, num2 + viewOffset.z);
            if (autoMove)
            {
                AnimateMove(vector, view);
            }
            if (spyMarker != null)
            {
                vector = spyMarker.transform.localPosition;
                // The spy marker sits exactly on the view's position, including viewOffset.
                spyMarker.transform.localPosition = view.transform.localPosition;
                if (autoMove)
                {
                    AnimateMove(vector, this.spyMarker);
                }
            }
            if (groundMarker != null)
            {
                vector = groundMarker.transform.localPosition;
                // The ground marker uses the bare footprint origin at height 0, without any prefab
                // offset.
                groundMarker.transform.localPosition = new UnityEngine.Vector3(num, 0f, num2);
                if (autoMove)
                {
                    AnimateMove(vector, this.groundMarker);
                }
            }
        }
        if (placementPreview != null)
        {
            vector = placementPreview.GetPreview().transform.localPosition;
            // This centres the preview on a footprint of kpk + 1 cells. For example, with kpk 4
            // and CellWorldSize 1 the offset is 2.5 on x and z. The preview is then pulled 5 units back
            // along its own forward axis.
            placementPreview.GetPreview().transform.localPosition = new UnityEngine.Vector3(num + (float)(building.Info.Model.TileSize + 1) * CoordinateHelper.CellWorldSize / 2f, 0f, num2 + (float)(building.Info.Model.TileSize + 1) * CoordinateHelper.CellWorldSize / 2f);
            this.placementPreview.GetPreview().transform.localPosition -= placementPreview.GetPreview().transform.forward * 5f;
            if (autoMove)
            {
                AnimateMove(vector, placementPreview.GetPreview());
            }
        }
        if (progressWidget != null)
        {
            vector = progressWidget.GetWidget().transform.localPosition;
            // Progress widget offset is (kpk + 0.5) * CellWorldSize / 2. For example, kpk 4 and CellWorldSize 1 gives
            // 2.25 on x and z.
            progressWidget.GetWidget().transform.localPosition = new UnityEngine.Vector3(num + (building.Info.Model.TileSize + 0.5f) * CoordinateHelper.CellWorldSize / 2f, 0f, num2 + (building.Info.Model.TileSize + 0.5f) * CoordinateHelper.CellWorldSize / 2f);
            // As with the preview, the widget is moved 5 units back along its own forward axis.
            this.progressWidget.GetWidget().transform.localPosition -= progressWidget.GetWidget().transform.forward * 5f;
            // Type 10 below level 12 is lowered by 0.35. This is the same level boundary
            // CreateLevelLabel uses to pick the smaller label.
            if (building.BuildingTypeId == 10L && building.Level < 12L)
            {
                this.progressWidget.GetWidget().transform.localPosition -= UnityEngine.Vector3.up * 0.35f;
            }
            if (autoMove)
            {
                AnimateMove(vector, progressWidget.GetWidget());
            }
        }
        if (troopGroup != null)
        {
            vector = troopGroup.GetRoot().transform.localPosition;
            // The troop group keeps its current world y while x and z snap to the footprint
            // origin. Its placeable flag and arrows are refreshed for the new cell.
            troopGroup.GetRoot().transform.localPosition = new UnityEngine.Vector3(num, this.troopGroup.GetRoot().transform.position.y, num2);
            troopGroup.SetPlaceable(slotInfo.IsPlacementValid(building));
            troopGroup.ShowArrows(building.IsMoving);
            if (autoMove)
            {
                AnimateMove(vector, this.troopGroup.GetRoot());
                // One of two sounds plays on an animated move, chosen by whether the new spot is
                // placeable.
                Mineria.Audio.AudioManager.PlaySound((this.troopGroup.IsPlaceable() ? MessageFactory.LookupString(1648959797) : MessageFactory.LookupString(1648959788)));
            }
        }
    }
    
    /// <summary>
    /// The bar is updated in place only while it exists and the building is below full health.
    /// Otherwise UpdateStatusWidgets decides again which widget to show, which may create or remove
    /// the bar.
    /// </summary>
    private void UpdateHealth()
    {
        if (healthBar != null && building.Health < building.Info.Model.Health)
        {
            healthBar.GetSlider().Value = (building.Health / building.Info.Model.Health);
            return;
        }
        UpdateStatusWidgets();
    }
    /// <summary>
    /// Refreshes the progress countdown for the current state and does nothing when no widget
    /// exists. The fill is 1 minus the remaining fraction. For example, state 0 with a total of 600
    /// s and BuildingTime 150 s gives 0.75 and a 150 s countdown.
    /// </summary>
    private void UpdateProgress()
    {
        if (progressWidget != null)
        {
            switch ((int)building.State)
            {
                case 0:
                    {
                        double total;
                        // In state 0 the total time is TimeToDestroy while destroying, and
                        // otherwise the next level's cost time.
                        if (this.building.IsDestroying)
                        {
                            total = this.building.TimeToDestroy;
                        }
                        else
                        {
                            total = this.building.NextLevelInfo.Cost.costTime;
                        }
                        this.progressWidget.GetBar().EnableCountdown((float)(1.0 - this.building.BuildingTime.TotalSeconds / total), 1f, (float)this.building.BuildingTime.TotalSeconds);
                        this.progressWidget.SetTimeLeft(TimeFormatter.Format(this.building.BuildingTime));
                        break;
                    }
                case 2:
                    {
                        // In state 2 the total is the span from LastHarvest to UpgradeReady.
                        this.progressWidget.GetBar().EnableCountdown((float)(1.0 - this.building.BuildingTime.TotalSeconds / (this.building.UpgradeReady - this.building.LastHarvest).TotalSeconds), 1f, (float)this.building.BuildingTime.TotalSeconds);
                        this.progressWidget.SetTimeLeft(TimeFormatter.Format(this.building.BuildingTime));
                        break;
                    }
                // In state 1 only working buildings of type 7, 17 or 10 have a countdown. Type 10
                // reads the player's current research and skips the update when there is none.
                case 1:
                    {
                        if (building.IsWorking)
                        {
                            switch ((int)this.building.BuildingTypeId)
                            {
                                case 7:
                                case 17:
                                    {
                                        this.progressWidget.GetBar().EnableCountdown(1f - (float)(this.building.TotalTrainingTime.TotalSeconds / this.building.TotalWorkTime.TotalSeconds), 1f, (float)this.building.TotalTrainingTime.TotalSeconds);
                                        this.progressWidget.SetTimeLeft(TimeFormatter.Format(this.building.TotalTrainingTime));
                                        break;
                                    }
                                case 10:
                                    {
                                        BuildingState techInResearch = PlayerState.Current.TechnologyInResearch;
                                        if (techInResearch != null)
                                        {
                                            this.progressWidget.GetBar().EnableCountdown(techInResearch.ResearchProgress, 1f, (float)techInResearch.ResearchTime.TotalSeconds);
                                            this.progressWidget.SetTimeLeft(TimeFormatter.Format(techInResearch.ResearchTime));
                                        }
                                        break;
                                    }
                            }
                        }
                        break;
                    }
            }
        }
    }
    
    /// <summary>
    /// Creates the bar only once and releases any other status widget. In both cases it then sets
    /// the bar to Health divided by the model's Health.
    /// </summary>
    private void ShowHealthBar()
    {
        if (healthBar == null)
        {
            this.ReleaseExcept(this.healthBar = new HealthBar(view, building.Info.Model.TileSize));
        }
        healthBar.GetSlider().Value = building.Health / building.Info.Model.Health;
    }
    
    /// <summary>
    /// Chooses the one status widget for the building's state: placement preview for -1, a progress
    /// bar for 0 and 2, and for 1 either a health bar or a type-specific label or progress widget.
    /// It ends by repositioning everything.
    /// </summary>
    private void UpdateStatusWidgets()
    {
        switch ((int)building.State)
        {
            case -1:
                {
                    // The preview is created once per placement. Its answer goes to
                    // OnPlacementConfirmed, and every other widget is released.
                    if (placementPreview == null)
                    {
                        placementPreview = new PlacementPreview(container);
                        placementPreview.SetAnswerHandler(new PlacementPreview.AnswerHandler(OnPlacementConfirmed));
                        this.ReleaseExcept(placementPreview);
                    }
                    break;
                }
            case 0:
            case 2:
                {
                    if (progressWidget == null)
                    {
                        string text;
                        // Label text depends on whether the state equals Upgrading. The same
                        // widget is kept for later calls because creation is guarded by null.
                        if (building.State == Structure.StructureState.Upgrading)
                        {
                            text = MessageFactory.LookupString(1648959684);
                        }
                        else
                        {
                            text = MessageFactory.LookupString(1648959716);
                        }
                        progressWidget = new ProgressWidget(text, container);
                        this.ReleaseExcept(progressWidget);
                    }
                    // The countdown is first set from the next level's cost time, and
                    // UpdateProgress then overwrites it with the value for the exact state, such
                    // as TimeToDestroy or the span used in state 2.
                    this.progressWidget.GetBar().EnableCountdown((float)(1.0 - this.building.BuildingTime.TotalSeconds / this.building.NextLevelInfo.Cost.costTime), 1f, (float)this.building.BuildingTime.TotalSeconds);
                    this.UpdateProgress();
                    break;
                }
            case 1:
                {
                    // Damage takes priority: a damaged building in state 1 never gets the
                    // type-specific widgets below. Category 3 shows no health bar.
                    if (building.Health < building.Info.Model.Health)
                    {
                        if (building.Info.Category != 3)
                        {
                            // In city mode qal the bar needs spy access to health. In other modes
                            // defense buildings get no bar.
                            if (slotInfo.ijo == SlotInfo.CityMode.qal)
                            {
                                if (building.IsHealthAvailableToSpy)
                                {
                                    ShowHealthBar();
                                }
                            }
                            else if (!building.Info.IsDefense)
                            {
                                ShowHealthBar();
                            }
                        }
                    }
                    else
                    {
                        // At full health the widget depends on the type. Types 7, 10 and 17 show a
                        // label or progress, and all others release every widget.
                        switch ((int)building.BuildingTypeId)
                        {
                            // Type 7 shows a floating label while idle. While working with troops
                            // queued, it shows a training countdown from TotalTrainingTime over
                            // TotalWorkTime.
                            case 7:
                                {
                                    if (!building.IsWorking)
                                    {
                                        if (floatingLabel == null)
                                        {
                                            floatingLabel = new FloatingLabel(view.transform);
                                            floatingLabel.Text = Localization.Get(MessageFactory.LookupString(1648950944));
                                            this.floatingLabel.RootObject.transform.localPosition = new UnityEngine.Vector3(0f, 3.3f, -0.1f);
                                            this.floatingLabel.RootObject.transform.localRotation = UnityEngine.Quaternion.identity;
                                            this.floatingLabel.RootObject.transform.localScale = UnityEngine.Vector3.one * 0.08f;
                                            this.ReleaseExcept(floatingLabel);
                                        }
                                    }
                                    else
                                    {
                                        if (building.Troops.Count > 0)
                                        {
                                            if (progressWidget == null)
                                            {
                                                this.progressWidget = new ProgressWidget(MessageFactory.LookupString(1648959654), container);
                                                this.ReleaseExcept(progressWidget);
                                            }
                                            this.progressWidget.GetBar().EnableCountdown(1f - (float)(this.building.TotalTrainingTime.TotalSeconds / this.building.TotalWorkTime.TotalSeconds), 1f, (float)this.building.TotalTrainingTime.TotalSeconds);
                                            this.UpdateProgress();
                                            // Registering for group tik makes OnUpdate refresh the
                                            // building each tick while boosted training runs.
                                            UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.tik);
                                        }
                                    }
                                    break;
                                }
                            case 10:
                                {
                                    if (!building.IsWorking)
                                    {
                                        if (floatingLabel == null)
                                        {
                                            floatingLabel = new FloatingLabel(view.transform);
                                            floatingLabel.Text = Localization.Get(MessageFactory.LookupString(1648968032));
                                            // Label height grows with level: level 10 gives 3.2,
                                            // level 15 gives 3.5 and level 21 gives 4.
                                            float num = (building.Level > 10L) ? 3.5f : 3.2f;
                                            if (building.Level > 20L)
                                            {
                                                num = 4f;
                                            }
                                            this.floatingLabel.RootObject.transform.localPosition = new UnityEngine.Vector3(0f, num, -0.1f);
                                            this.floatingLabel.RootObject.transform.localRotation = UnityEngine.Quaternion.identity;
                                            this.floatingLabel.RootObject.transform.localScale = UnityEngine.Vector3.one * 0.08f;
                                            this.ReleaseExcept(floatingLabel);
                                        }
                                    }
                                    else
                                    {
                                        BuildingState techInResearch = PlayerState.Current.TechnologyInResearch;
                                        if (techInResearch != null)
                                        {
                                            if (progressWidget == null)
                                            {
                                                this.progressWidget = new ProgressWidget(MessageFactory.LookupString(1648959563), container);
                                                this.ReleaseExcept(progressWidget);
                                            }
                                            this.progressWidget.GetBar().EnableCountdown(techInResearch.ResearchProgress, 1f, (float)techInResearch.ResearchTime.TotalSeconds);
                                            this.UpdateProgress();
                                        }
                                        else
                                        {
                                            // Working with no research in progress leaves no
                                            // widget, because null matches none of the four
                                            // fields.
                                            this.ReleaseExcept(null);
                                        }
                                    }
                                    break;
                                }
                            case 17:
                                {
                                    if (building.IsWorking)
                                    {
                                        if (building.Troops.Count > 0)
                                        {
                                            if (progressWidget == null)
                                            {
                                                progressWidget = new ProgressWidget(MessageFactory.LookupString(1648959622), container);
                                                this.ReleaseExcept(progressWidget);
                                            }
                                            this.progressWidget.GetBar().EnableCountdown(1f - (float)(this.building.TotalTrainingTime.TotalSeconds / this.building.TotalWorkTime.TotalSeconds), 1f, (float)this.building.TotalTrainingTime.TotalSeconds);
                                            this.UpdateProgress();
                                            // Type 17 also refreshes the heal button, because the
                                            // button is only offered while the building is not
                                            // working.
                                            UpdateHealButton();
                                        }
                                    }
                                    else
                                    {
                                        ReleaseExcept(null);
                                        UpdateHealButton();
                                    }
                                    break;
                                }
                            default:
                                {
                                    ReleaseExcept(null);
                                    break;
                                }
                        }
                    }
                    break;
                }
        }
        // Type 31 switches its sprite to index 1 while damaged and 0 at full health, whatever the
        // state.
        switch ((int)building.BuildingTypeId)
        {
            case 31:
                {
                    if (this.spriteArray != null)
                    {
                        this.spriteArray.Index = ((building.Health < building.Info.Model.Health) ? 1 : 0);
                    }
                    break;
                }
        }
        UpdatePositions(false);
    }
    /// <summary>
    /// Only defense buildings in the player's Own city with a loader get a repair button. It is
    /// shown in Complete state below full health and removed otherwise.
    /// </summary>
    private void UpdateRepairButton()
    {
        if (building.Info.IsDefense && slotInfo.ijo == SlotInfo.CityMode.Own && prefabLoader != null)
        {
            string prefab;
            if (building.State == Structure.StructureState.Complete && building.Health < building.Info.Model.Health)
            {
                prefab = MessageFactory.LookupString(1648959595);
                // The loader is reloaded only when the prefab name changes, so repeat calls keep
                // the existing button and its click handler.
                if (prefabLoader.Prefab != prefab)
                {
                    PrefabUtils.ReleaseObject(ref actionButton);
                    prefabLoader.Prefab = prefab;
                    if (prefabLoader.LoadedObject != null)
                    {
                        // The button is scaled so its size comes out at 0.45 of the loader's x
                        // scale. For example, a loader x scale of 1.5 multiplies the button by
                        // 0.3.
                        prefabLoader.LoadedObject.transform.localScale *= 0.45f / prefabLoader.transform.localScale.x;
                        actionButton = new UI3DButton(prefabLoader.LoadedObject, 95);
                        actionButton.OnClick += new EventHandler(OnRepairClicked);
                        return;
                    }
                }
            }
            else
            {
                PrefabUtils.ReleaseObject(ref actionButton);
                prefabLoader.Prefab = null;
            }
        }
    }
    /// <summary>
    /// Type 17 in Complete state offers a heal button while the slot has wounded troops and the
    /// building is not working. Otherwise the button is removed.
    /// </summary>
    private void UpdateHealButton()
    {
        if (building.State == Structure.StructureState.Complete && building.BuildingTypeId == 17L && prefabLoader != null)
        {
            string prefab;
            if (this.slotInfo.TotalWoundedTroop > 0L && !building.IsWorking)
            {
                prefab = MessageFactory.LookupString(1648959495);
                if (this.prefabLoader.Prefab != prefab)
                {
                    PrefabUtils.ReleaseObject(ref this.actionButton);
                    this.prefabLoader.Prefab = prefab;
                    if (this.prefabLoader.LoadedObject != null)
                    {
                        this.actionButton = new UI3DButton(this.prefabLoader.LoadedObject, 95);
                        this.actionButton.OnClick += OnHealClicked;
                        return;
                    }
                }
            }
            else
            {
                PrefabUtils.ReleaseObject(ref actionButton);
                prefabLoader.Prefab = null;
            }
        }
    }
    /// <summary>
    /// Resource building types show a harvest button in Own and sao modes once enough time has
    /// passed since the last harvest for their level. Nothing changes while disposed, upgrading,
    /// pending, without a loader, or while storageFull is set.
    /// </summary>
    private void UpdateHarvestButton()
    {
        if (!IsDisposed && !building.IsUpgrading && !building.IsPending)
        {
            switch ((int)building.BuildingTypeId)
            {
                case 0:
                case 1:
                case 2:
                case 58:
                case 59:
                case 61:
                    {
                        if (prefabLoader != null && !storageFull)
                        {
                            switch (this.building.Parent.ijo)
                            {
                                case SlotInfo.CityMode.Own:
                                case SlotInfo.CityMode.sao:
                                    {
                                        if (ConfigData.Current.HasElapsed(building.LastHarvest, (int)building.Level))
                                        {
                                            string prefab = null;
                                            switch ((int)building.BuildingTypeId)
                                            {
                                                case 0:
                                                case 61:
                                                    {
                                                        // Each resource pair has two button prefabs, chosen
                                                        // by whether its storage in the parent still has
                                                        // room.
                                                        prefab = ((building.Parent.GoldStorageAvailable > 0L) ? MessageFactory.LookupString(1648960322) : MessageFactory.LookupString(1648960419));
                                                        break;
                                                    }
                                                case 1:
                                                case 58:
                                                    {
                                                        prefab = ((building.Parent.CrystalStorageAvailable > 0L) ? MessageFactory.LookupString(1648960453) : MessageFactory.LookupString(1648959521));
                                                        break;
                                                    }
                                                case 2:
                                                case 59:
                                                    {
                                                        prefab = ((building.Parent.MithrilStorageAvailable > 0L) ? MessageFactory.LookupString(1648960388) : MessageFactory.LookupString(1648960480));
                                                        break;
                                                    }
                                            }
                                            // When the prefab is unchanged the current button
                                            // stays. When it changes, the old button is released
                                            // before the loader swaps prefabs.
                                            if (prefabLoader.Prefab != prefab)
                                            {
                                                PrefabUtils.ReleaseObject(ref actionButton);
                                                prefabLoader.Prefab = prefab;
                                                if (prefabLoader.LoadedObject != null)
                                                {
                                                    actionButton = new UI3DButton(prefabLoader.LoadedObject, 95);
                                                    actionButton.OnClick += OnHarvestClicked;
                                                    return;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Before the time has elapsed the button is removed
                                            // and the loader emptied.
                                            PrefabUtils.ReleaseObject(ref actionButton);
                                            prefabLoader.Prefab = null;
                                        }
                                        break;
                                    }
                            }
                        }
                        break;
                    }
            }
        }
    }
    /// <summary>
    /// Applies IsWorking to the type-specific visuals: the animator for 1 and 2, the sprite index
    /// and objects for 7, and objects for 9, 10 and 17. Types 56 and 57 show their objects while
    /// idle. Types 7, 10 and 17 also refresh their status widgets.
    /// </summary>
    private void UpdateWorkingState()
    {
        switch ((int)building.BuildingTypeId)
        {
            case 1:
            case 2:
                {
                    if (animator != null)
                    {
                        animator.enabled = building.IsWorking;
                    }
                    break;
                }
            case 7:
                {
                    if (spriteArray != null)
                    {
                        spriteArray.Index = (building.IsWorking ? 1 : 0);
                    }
                    this.SetWorkingObjectsActive();
                    this.UpdateStatusWidgets();
                    break;
                }
            case 9:
                {
                    this.SetWorkingObjectsActive();
                    break;
                }
            case 10:
            case 17:
                {
                    this.SetWorkingObjectsActive();
                    this.UpdateStatusWidgets();
                    break;
                }
            case 56:
            case 57:
                {
                    SetIdleObjectsActive();
                    break;
                }
        }
    }
    
    private void SetWorkingObjectsActive()
    {
        for (int i = 0; i < workingObjects.Count; i++)
        {
            workingObjects[i].SetActive(building.IsWorking);
        }
    }
    
    private void SetIdleObjectsActive()
    {
        for (int i = 0; i < workingObjects.Count; i++)
        {
            workingObjects[i].SetActive(!this.building.IsWorking);
        }
    }
    
    /// <summary>
    /// Storage types 3, 4 and 18 choose a fill sprite from Inventory over Capacity. For example,
    /// 500 of 1000 is 0.5, which falls in the 0.45–0.78 band and gives index 1. Below 0.12 gives
    /// -1, and 1.0 or more gives 3.
    /// </summary>
    private void UpdateInventorySprite()
    {
        switch ((int)this.building.BuildingTypeId)
        {
            case 3:
            case 4:
            case 18:
                {
                    // A capacity of 0 is skipped so there is no division by zero. The sprite is
                    // then left as it was.
                    if (this.building.Info.Capacity > 0L && spriteArray != null)
                    {
                        float num = (float)this.building.Inventory / (float)this.building.Info.Capacity;
                        if (num < 0.12f)
                        {
                            this.spriteArray.Index = -1;
                        }
                        else
                        {
                            if (num < 0.45f)
                            {
                                this.spriteArray.Index = 0;
                            }
                            else
                            {
                                if (num < 0.78f)
                                {
                                    this.spriteArray.Index = 1;
                                }
                                else
                                {
                                    if (num < 1f)
                                    {
                                        this.spriteArray.Index = 2;
                                    }
                                    else
                                    {
                                        this.spriteArray.Index = 3;
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
        }
        // Always refreshes the status widgets, which also repositions everything.
        this.UpdateStatusWidgets();
    }

    /// <summary>
    /// Reacts to slot changes: spy status, extras, wounded troops, and storage no longer full. Like
    /// the building handlers, it does nothing while the building is in repair mode.
    /// </summary>
    private void OnSlotPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (IsRepairNeeded())
        {
            return;
        }

        var thisChangeSignature = new PropertyNameCollection(e);
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648976613)))
        {
            this.UpdateSpyMarker();
            this.UpdatePositions(false);
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648976532)))
        {
            this.UpdateExtras();
            this.UpdatePositions(false);
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648976813)))
        {
            this.UpdateHealButton();
        }
        // storageFull is cleared only from a change to the matching resource storage, and only if
        // that storage now reports not full. The harvest button then reappears through
        // UpdateHarvestButton.
        switch ((int)this.building.BuildingTypeId)
        {
            case 1:
            case 58:
                {
                    if (this.storageFull && thisChangeSignature.Contains(MessageFactory.LookupString(1648976694)))
                    {
                        this.storageFull = this.building.Parent.IsCrystalStorageFull;
                        if (!this.storageFull)
                        {
                            this.UpdateHarvestButton();
                            return;
                        }
                    }
                    break;
                }
            case 2:
            case 59:
                {
                    if (this.storageFull && thisChangeSignature.Contains(MessageFactory.LookupString(1648976595)))
                    {
                        this.storageFull = this.building.Parent.IsMithrilStorageFull;
                        if (!this.storageFull)
                        {
                            this.UpdateHarvestButton();
                            return;
                        }
                    }
                    break;
                }
            case 0:
            case 61:
                {
                    if (this.storageFull && thisChangeSignature.Contains(MessageFactory.LookupString(1648976670)))
                    {
                        this.storageFull = this.building.Parent.IsGoldStorageFull;
                        if (!this.storageFull)
                        {
                            this.UpdateHarvestButton();
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Sets the sorting layer on the given transform's renderer, if it has one, and then on every
    /// descendant by recursion.
    /// </summary>
    private void SetSortingLayer(Transform sceneToUse, string newLayer)
    {
        if (sceneToUse.GetComponent<Renderer>() != null)
        {
            sceneToUse.GetComponent<Renderer>().sortingLayerName = newLayer;
        }
        for (int i = 0; i < sceneToUse.childCount; i++)
        {
            SetSortingLayer(sceneToUse.GetChild(i), newLayer);
        }
    }
    
    /// <summary>
    /// Routes each changed building property name to the matching update. A single notification can
    /// trigger several branches, so a rebuild and a progress update can both run for one event.
    /// </summary>
    private void OnBuildingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (IsRepairNeeded())
        {
            return;
        }
        var thisChangeSignature = new Mineria.Data.PropertyNameCollection(e);
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648914921), MessageFactory.LookupString(1648921405)))
        {
            // Position changes move the objects with AnimateMove, unlike the other callers, which
            // snap.
            UpdatePositions(true);
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648975456)))
        {
            // While moving, all types use the same sorting layer. When stopped, type 31 goes back
            // to a different layer from the other types.
            if (building.BuildingTypeId == 31L)
            {
                SetSortingLayer(view.transform, building.IsMoving ? MessageFactory.LookupString(1648937786) : MessageFactory.LookupString(1648937912));
            }
            else
            {
                SetSortingLayer(view.transform, building.IsMoving ? MessageFactory.LookupString(1648937786) : MessageFactory.LookupString(1648960380));
            }
            // The flag is true whenever IsPlaceable() is false, and otherwise it follows IsMoving.
            if (troopGroup != null && building != null)
            {
                troopGroup.ShowArrows(!troopGroup.IsPlaceable() || building.IsMoving);
            }
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648975419)))
        {
           UpdateBoostEffect();
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648975377)))
        {
            UpdateNextLevelIndicator();
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648947209)))
        {
            UpdateHealth();
            UpdateRepairButton();
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648912454), MessageFactory.LookupString(1648947235), MessageFactory.LookupString(1648891724)))
        {
            // Any of these three names rebuilds the whole view. The upgrade effect plays only for
            // the first two, not for the third alone.
            BuildView();
            if (thisChangeSignature.Contains(MessageFactory.LookupString(1648912454)) || thisChangeSignature.Contains(MessageFactory.LookupString(1648947235)))
            {
                PlayUpgradeEffect();
            }
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648975366), MessageFactory.LookupString(1648942661), MessageFactory.LookupString(1648918970)))
        {
            // These names refresh the countdown only. They do not create or remove widgets.
            UpdateProgress();
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648947311)))
        {
            UpdateHarvestButton();
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648947459)))
        {
            // When work stops, types 7, 10 and 17 each play a completion sound. Types 7 and 17
            // share the same one.
            UpdateWorkingState();
            if (!building.IsWorking)
            {
                switch ((int)building.BuildingTypeId)
                {
                    case 7:
                        {
                            Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648960261));
                            break;
                        }
                    case 10:
                        {
                            Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648960362));
                            break;
                        }
                    case 17:
                        {
                            Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648960261));
                            break;
                        }
                }
            }
        }
        // Registers the per-tick refresh only if the building is boosted at the current server
        // time. OnUpdate unregisters once the boost or training ends.
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648975436)) && this.building.IsBoostedAt(ServerClock.GetTime()))
        {
            UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.tik);
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648930041)))
        {
            UpdateInventorySprite();
        }
        if (thisChangeSignature.Contains(MessageFactory.LookupString(1648976190)))
        {
            UpdateWeaponDirection();
        }
    }
    
    /// <summary>
    /// Handles a harvest result. It shows the pickup effect and amount, or marks storage as full,
    /// and then schedules a refresh of the harvest button.
    /// </summary>
    private void OnBuildingChanged(object sender, EventArgs e)
    {
        if (IsRepairNeeded())
        {
            return;
        }
        // Non-resource types leave isAtCapacity false, and their AccumulatedResource branch loads
        // no effect.
        bool isAtCapacity = false;
        switch ((int)building.BuildingTypeId)
        {
            case 0:
            case 61:
                isAtCapacity = building.Parent.IsGoldStorageFull;
                break;
            case 1:
            case 58:
                isAtCapacity = building.Parent.IsCrystalStorageFull;
                break;
            case 2:
            case 59:
                isAtCapacity = building.Parent.IsMithrilStorageFull;
                break;
        }
        // Amounts of 1 or less take the else branch, which only reports capacity and plays a
        // sound.
        if (building.AccumulatedResource > 1f)
        {
            GameObject gameObject = null;
            string captionKey = MessageFactory.LookupString(1648889254);
            // The amount is cut to an int and then capped by free storage. For example, 250.7
            // accumulated with 100 free shows 100, and 0 free gives num 0, which leads to the
            // storage-full path.
            int num = (int)building.AccumulatedResource;
            switch ((int)building.BuildingTypeId)
            {
                case 1:
                case 58:
                    {
                        num = (int)Mathf.Min(building.Parent.CrystalStorageAvailable, num);
                        if (!isAtCapacity)
                        {
                            // The effect size follows the amount against EffectiveCapacity. With
                            // capacity 1000, under 10 loads the small effect, under 200 the medium
                            // one, and otherwise the large one.
                            if (num < building.EffectiveCapacity * 0.01f)
                            {
                                gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648960314));
                            }
                            else
                            {
                                if (num < building.EffectiveCapacity * 0.2f)
                                {
                                    gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648960193));
                                }
                                else
                                {
                                    gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648960231));
                                }
                            }
                        }
                        Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648889145));
                        captionKey = MessageFactory.LookupString(1648889312);
                        break;
                    }
                case 2:
                case 59:
                    {
                        num = (int)Mathf.Min(building.Parent.MithrilStorageAvailable, num);
                        if (!isAtCapacity)
                        {
                            if (num < building.EffectiveCapacity * 0.01f)
                            {
                                gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648960130));
                            }
                            else
                            {
                                if (num < building.EffectiveCapacity * 0.2f)
                                {
                                    gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648960169));
                                }
                                else
                                {
                                    gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648960079));
                                }
                            }
                        }
                        Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648889072));
                        captionKey = MessageFactory.LookupString(1648889220);
                        break;
                    }
                case 0:
                case 61:
                    {
                        num = (int)Mathf.Min(building.Parent.GoldStorageAvailable, num);
                        if (!isAtCapacity)
                        {
                            gameObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648960106));
                        }
                        Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648889145));
                        captionKey = MessageFactory.LookupString(1648889254);
                        break;
                    }
            }

            if (gameObject != null)
            {
                // The effect is put on its own sorting layer under the view's parent. It appears 2
                // units above the view's origin, pulled back along the dialog's default forward.
                gameObject.GetComponent<Renderer>().sortingLayerName = MessageFactory.LookupString(1648911359);
                gameObject.transform.parent = view.transform.parent;
                gameObject.transform.localPosition = view.transform.TransformPoint(new UnityEngine.Vector3(0f, 2f, 0f)) - DialogHelper.GetDefaultForward();
            }
            // A positive amount shows floating text rising from 3 to 4 units above the view.
            if (num > 0)
            {
                ServiceHub.GUI.Control.FloatingText.Show(captionKey, num.ToString(MessageFactory.LookupString(1648886847)), view.transform, new UnityEngine.Vector3(0f, 3f, -1f), new UnityEngine.Vector3(0f, 4f, -1f), UnityEngine.Vector3.zero, UnityEngine.Vector3.one * 0.2f, 1f);
            }
            else
            {
                // The else branch means nothing could be stored. This view and every other view of
                // the same type drop their harvest buttons and set storageFull until the slot
                // reports room again.
                MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648960004)));
                PrefabUtils.ReleaseObject(ref actionButton);
                storageFull = true;
                prefabLoader.Prefab = null;
                foreach (var otherBuilding in buildings)
                {
                    if (otherBuilding.GetModel().BuildingTypeId == this.GetModel().BuildingTypeId && otherBuilding != this)
                    {
                        PrefabUtils.ReleaseObject(ref otherBuilding.actionButton);
                        otherBuilding.prefabLoader.Prefab = null;
                        otherBuilding.storageFull = true;
                    }
                }
            }
            // The button refresh is deferred through UpdateManager instead of being called here.
            UpdateManager.BeginInvoke(new System.Action(RefreshHarvestButton));
        }
        else
        {
            // Even a small or zero harvest reports a full store, if it is full, and hides this
            // view's button.
            if (isAtCapacity)
            {
                MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648960004)));
                PrefabUtils.ReleaseObject(ref actionButton);
                storageFull = true;
                prefabLoader.Prefab = null;
            }
            Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648941749));
        }
    }
    /// <summary>
    /// Spawns the prefab under the view's parent at the footprint origin, by removing viewOffset
    /// from the view position. The caller does not keep the object.
    /// </summary>
    public void SpawnAt(string gameObjectToCreate)
    {
        UnityEngine.GameObject gameObject = PrefabUtils.LoadInstance(gameObjectToCreate);
        gameObject.transform.parent = view.transform.parent;
        gameObject.transform.localPosition = new UnityEngine.Vector3(view.transform.localPosition.x - viewOffset.x, 0f, view.transform.localPosition.z - viewOffset.z);
    }

    /// <summary>
    /// The effect prefab follows tile size. Any size not listed keeps the tile-size-6 effect set at
    /// the start.
    /// </summary>
    private void PlayUpgradeEffect()
    {
        string text = MessageFactory.LookupString(1648960042);
        switch (building.Info.Model.TileSize)
        {
            case 2:
            case 4:
                text = MessageFactory.LookupString(1648960944);
                break;
            case 6:
                text = MessageFactory.LookupString(1648960042);
                break;
            case 8:
                text = MessageFactory.LookupString(1648961006);
                break;
            case 10:
                text = MessageFactory.LookupString(1648960972);
                break;
        }
        this.SpawnAt(text);
        Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648960850));
    }
    
    /// <summary>
    /// Releases every object that BuildView creates, including all four status widgets. The troop
    /// group is left for _DisposeInternal or SetTroopGroupActive.
    /// </summary>
    private void ReleaseView()
    {
        PrefabUtils.ReleaseObject(ref view);
        PrefabUtils.ReleaseObject(ref construction);
        PrefabUtils.ReleaseObject(ref actionButton);
        PrefabUtils.ReleaseObject(ref spyMarker);
        PrefabUtils.ReleaseObject(ref groundMarker);
        PrefabUtils.ReleaseObject(ref levelLabel);
        PrefabUtils.ReleaseObject(ref boostEffect);
        ReleaseExcept(null);
    }
    
    protected override void _DisposeInternal()
    {
        // The update callback is removed before the building reference is cleared.
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.tik);
        ReleaseView();
        PrefabUtils.ReleaseObject(ref troopGroup);
        if (building != null)
        {
            // Delegates built from the same method and target compare equal, so these calls detach
            // the handlers added in the constructor and in BuildView.
            building.PropertyChanged -= new PropertyChangedEventHandler(OnBuildingPropertyChanged);
            building.UnregisterChangeHandler(new EventHandler(this.OnBuildingChanged));
            building = null;
        }
        if (slotInfo != null)
        {
            slotInfo.PropertyChanged -= new PropertyChangedEventHandler(this.OnSlotPropertyChanged);
            slotInfo = null;
        }
        container = null;
        buildings = null;
    }
    /// <summary>
    /// Confirming, or cancelling while IsPlaceable() is true, goes through EndPlacing. The preview is released
    /// only when EndPlacing returns true. Cancelling otherwise shows the invalid-position error and keeps
    /// the preview.
    /// </summary>
    private void OnPlacementConfirmed(bool cancel)
    {
        if (placementPreview != null)
        {
            if ((troopGroup != null && troopGroup.IsPlaceable()) || !cancel)
            {
                if (slotInfo.EndPlacing(PlayerState.Current, building, cancel))
                {
                    PrefabUtils.ReleaseObject(ref placementPreview);
                }
            }
            else
            {
                MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_INVALID_POSITION);
            }
        }
    }
    private void OnRepairClicked(object sender, EventArgs e)
    {
        // Open light-dismiss dialogs are cleared before the repair dialog is attached to a new
        // context.
        UIDialog.ClearLightDismissDialogs();
        DialogContext dialog = DialogContext.Open(slotInfo, building, false);
        dialog.Attach(BuildingDialog.CreateRepairDialog(slotInfo, building, dialog.LightDismissLayer));
    }
    private void OnHealClicked(object sender, EventArgs e)
    {
        // Opens the troop dialog for this building and slot.
        TroopTrainingDialog.Show(slotInfo, building);
    }
    
    private void OnHarvestClicked(object sender, EventArgs e)
    {
        // The button is removed and the loader emptied before Harvest runs. Once the storage
        // result is known, OnBuildingChanged and the deferred RefreshHarvestButton set it again.
        PrefabUtils.ReleaseObject(ref actionButton);
        prefabLoader.Prefab = null;
        slotInfo.Harvest(building);
    }
    private void RefreshHarvestButton()
    {
        // This parameterless wrapper lets the refresh be passed as a System.Action to
        // UpdateManager.BeginInvoke.
        UpdateHarvestButton();
    }
}
