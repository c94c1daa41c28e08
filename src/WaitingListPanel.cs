/*
 * Drives a timed-event panel made of a header with title, subtitle, icon and score slider, an
 * optional description block, and a virtualized list of reward entries. The constructor stores the
 * event status and the starting score, configures the list, finds the status and time labels, and
 * binds the info and guild buttons. It then fills the header, the description and the slider
 * markers, in that order. OnUpdate rewrites the status and countdown text from the event's current
 * phase on each call. SetSliderValue moves the slider toward a new score.
 */
using UnityEngine;
using Mineria.GUI;

public partial class WaitingListPanel : UIControl, IUpdatable
{
    /// <summary>
    /// Every method except OnUpdate reads this without a null check, so construction needs a
    /// non-null status.
    /// </summary>
    protected TimedEventInfo status;
    protected long sliderValue;
    /// <summary>
    /// Set to 120 only when the slider is hidden for lack of milestones, matching the height taken
    /// out of the header.
    /// </summary>
    protected int extraOffset;
    private UILabel timeLabel;
    private UILabel statusLabel;
    private VirtualizedListView2 listView;
    public WaitingListPanel(string a, GameObject b, PanelBase c, UIScrollView d, TimedEventInfo e, long f) : base(a, b)
    {
        // The handlers carry the opening panel and this panel into the button click methods bound
        // below.
        ClickHandlers g = new ClickHandlers();
        g.source = c;
        g.owner = this;
        status = e;
        sliderValue = f;
        listView = UIObject.GetChild<VirtualizedListView2>(MessageFactory.LookupString(1648896766), MessageFactory.LookupString(1648894997));
        listView.ScrollView = d;
        listView.Panel = d.GetComponent<UIPanel>();
        // The list fills the screen minus 580 horizontally and 128 vertically. ShowDescription
        // later sizes its text from this width, so the width must be set before it runs.
        listView.ViewSize = ScreenInfo.GetSize() - new Vector2(580f, 128f);
        listView.Factory = new ListItemFactory7();
        listView.Data = this.status.Timing.RewardInfo.Entries;
        this.statusLabel = this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648912465), MessageFactory.LookupString(1648886201));
        this.timeLabel = this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648912465), MessageFactory.LookupString(1648896981));
        this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648894984)).GetEventListener().onClick = g.OnInfoButtonClick;
        this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648895549), MessageFactory.LookupString(1648896598)).GetEventListener().onClick = g.OnGuildButtonClick;
        // SetupHeader ends by calling SetSliderValue and OnUpdate, so both labels above must be
        // found before it runs.
        this.SetupHeader();
        this.ShowDescription();
        this.BuildSliderMarkers();
    }

    /// <summary>
    /// Phases are checked in order: waiting, then waiting for battle, then active, then otherwise.
    /// Each status text is a localized format given an empty argument and then trimmed, so the
    /// placeholder and the edge spaces drop out. The time label shows the lead period in blue, the
    /// battle-wait period in blue, or the remaining period in orange. In the last case it shows
    /// fixed localized text in light gray. A null status leaves both labels as they are.
    /// </summary>
    public void OnUpdate()
    {
        if (this.status != null)
            {
                if (this.status.IsWaiting)
                    {
                        this.statusLabel.text = Localization.Format(MessageFactory.LookupString(1648896578), new object[]
                        {
                            string.Empty
                        }).Trim();
                        this.timeLabel.text = TimeFormatter.Format(this.status.LeadingPeriod, TimeFormatter.FormatKind.Unitized);
                        this.timeLabel.color = DialogHelper.GetBlueColor();
                    }
                else
                {
                    if (this.status.IsWaitingForBattle)
                        {
                            this.statusLabel.text = Localization.Format(MessageFactory.LookupString(1648896612), new object[]
                            {
                                string.Empty
                            }).Trim();
                            this.timeLabel.text = TimeFormatter.Format(this.status.BattleWaitingPeriod, TimeFormatter.FormatKind.Unitized);
                            this.timeLabel.color = DialogHelper.GetBlueColor();
                        }
                    else
                    {
                        if (this.status.IsActive)
                            {
                                this.statusLabel.text = Localization.Format(MessageFactory.LookupString(1648896527), new object[]
                                {
                                    string.Empty
                                }).Trim();
                                this.timeLabel.text = TimeFormatter.Format(this.status.RemainingPeriod, TimeFormatter.FormatKind.Unitized);
                                this.timeLabel.color = DialogHelper.GetOrangeColor();
                            }
                        else
                        {
                            // Uses the same status key as the active phase; only the time label
                            // differs.
                            this.statusLabel.text = Localization.Format(MessageFactory.LookupString(1648896527), new object[]
                            {
                                string.Empty
                            }).Trim();
                            this.timeLabel.text = Localization.Get(MessageFactory.LookupString(1648896559));
                            this.timeLabel.color = DialogHelper.GetLightGrayColor();
                        }
                    }
                }
            }
    }

    /// <summary>
    /// The score label is always rewritten, but the slider and its inner label are updated only
    /// when Milestones is non-null. The slider gets the new progress fraction as a target, with a
    /// target time half a second from now in UTC.
    /// </summary>
    public void SetSliderValue(long a)
    {
        this.sliderValue = a;
        this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648895549), MessageFactory.LookupString(1648896981)).text = this.sliderValue.ToString(MessageFactory.LookupString(1648886847));
        if (this.status.Timing.RewardInfo.Milestones != null)
            {
                UISmoothSlider b = this.UIObject.GetChild<UISmoothSlider>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648897479));
                b.Target = this.status.Timing.RewardInfo.GetProgress(this.sliderValue);
                b.TargetTime = System.DateTime.UtcNow.AddSeconds(0.5f);
                this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648897479), MessageFactory.LookupString(1648891746), MessageFactory.LookupString(1648886832)).text = this.sliderValue.ToString(MessageFactory.LookupString(1648886847));
            }
    }

    /// <summary>
    /// With N milestones, markers for the first N-1 scores go at fractions 1/N through (N-1)/N of
    /// the slider. Each marker is anchored 36 wide and 80 tall around its point. The last score
    /// gets a separate end marker, 36 wide and flush with the right edge. For N = 4, markers at
    /// 0.25, 0.5 and 0.75 show scores 0 to 2, and the end marker shows score 3. For N = 1 only the
    /// end marker is made.
    /// </summary>
    private void BuildSliderMarkers()
    {
        if (this.status.Timing.RewardInfo.Milestones != null && this.status.Timing.RewardInfo.Milestones.Length > 0)
            {
                GameObject a = this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648897479));
                UIWidget c;
                for (int b = 1; b < this.status.Timing.RewardInfo.Milestones.Length; b++)
                    {
                        c = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648897528), a).GetComponent<UIWidget>();
                        c.GetChild<UILabel>(MessageFactory.LookupString(1648890882)).text = this.status.Timing.RewardInfo.Milestones[b - 1].Score.ToString(MessageFactory.LookupString(1648886847));
                        c.SetAnchor(a, 1f / this.status.Timing.RewardInfo.Milestones.Length * b, -18, 0.5f, -40, 1f / this.status.Timing.RewardInfo.Milestones.Length * b, 18, 0.5f, 40);
                    }
                c = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648897431), a).GetComponent<UIWidget>();
                c.GetChild<UILabel>(MessageFactory.LookupString(1648890882)).text = this.status.Timing.RewardInfo.Milestones[this.status.Timing.RewardInfo.Milestones.Length - 1].Score.ToString(MessageFactory.LookupString(1648886847));
                c.SetAnchor(a, 1f, -36, 0.5f, -40, 1f, 0, 0.5f, 40);
            }
        else
        {
            UIWidget d = this.UIObject.GetChild<UIWidget>(MessageFactory.LookupString(1648890905));
            d.bottomAnchor.absolute += 120;
            d.ResetAndUpdateAnchors();
            this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648897479)).SetActive(false);
            this.extraOffset = 120;
        }
    }

    /// <summary>
    /// Only a non-empty DescriptionKey shows the block. Otherwise the block is hidden and the list
    /// keeps its place.
    /// </summary>
    protected void ShowDescription()
    {
        if (!string.IsNullOrEmpty(this.status.Timing.DescriptionKey))
            {
                UILabel b;
                GameObject a = UIObject.GetChild(MessageFactory.LookupString(1648896748));
                a.SetActive(true);
                b = a.GetChild<UILabel>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648918057));
                UIWidget d;
                GameObject e;
                b.width = (int)(this.listView.ViewSize.x - 150f);
                // Last-one-standing descriptions take the event duration as a short time-left
                // string. Other descriptions are plain localized text.
                if (this.status.Timing.IsLastOneStanding)
                    {
                        b.text = Localization.Format(this.status.Timing.DescriptionKey, new System.Object[]
                        {
                            TimeFormatter.Format((float)(this.status.Timing.Duration), TimeFormatter.FormatKind.ShortTimeLeft)
                        });
                    }
                else
                {
                    b.text = Localization.Get(this.status.Timing.DescriptionKey);
                }
                // The label's left edge sits at -width/2. For a 1340 view, the label is 1190 wide
                // at x = -595.
                b.transform.localPosition = new Vector3(b.width / -2, -40f, 0f);
                d = a.GetChild<UIWidget>(MessageFactory.LookupString(1648887588));
                // printedSize is read after the text is set, so the background fits the new text.
                // A printed height of 60 gives a background height of 160, and the list then moves
                // down from its current position by 160 + 128 = 288.
                d.height = (int)b.printedSize.y + 100;
                d.width = (int)this.listView.ViewSize.x - 70;
                e = UIObject.GetChild(MessageFactory.LookupString(1648896766));
                e.transform.localPosition -= new Vector3(0f, d.height + 128, 0f);
            }
        else
        {
            UIObject.GetChild(MessageFactory.LookupString(1648896748)).SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Guild events move the button group to x = -80 and show the guild button. Other events move
    /// the group to -30 and hide the button.
    /// </summary>
    private void SetupHeader()
    {
        this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648912409)).text = Localization.Get(this.status.Timing.TitleKey);
        this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648897467), MessageFactory.LookupString(1648896981)).text = Localization.Get(this.status.Timing.SubtitleKey);
        this.UIObject.GetChild<UIPrefabLoader>(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648891477)).Prefab = this.status.Timing.IconPrefab;
        if (this.status.Timing.IsGuild)
            {
                this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648895549)).transform.localPosition = new Vector3(-80f, -190f, 0f);
                this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648895549), MessageFactory.LookupString(1648896598)).SetActive(true);
            }
        else
        {
            this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648895549)).transform.localPosition = new Vector3(-30f, -190f, 0f);
            this.UIObject.GetChild(MessageFactory.LookupString(1648890905), MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648895549), MessageFactory.LookupString(1648896598)).SetActive(false);
        }
        // Fills the score and status labels from the starting values.
        this.SetSliderValue(this.sliderValue);
        this.OnUpdate();
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject<VirtualizedListView2>(ref this.listView);
        base._DisposeInternal();
    }

    private sealed partial class ClickHandlers
    {
        internal PanelBase source;
        internal WaitingListPanel owner;
        public ClickHandlers()
        {
        }
    }
}
