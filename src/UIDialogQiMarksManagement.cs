/*
 * Lists the player's map marks as a two-column grid of reusable item views, keeps one mark
 * highlighted across refreshes, and shows a tip comparing the mark count with the limit.
 * _InitializeDialog sizes and positions the panel from the screen size, subscribes to the marks
 * collection, builds the rows, wires the near and far buttons, and queues the near-button action
 * for a later update. RefreshMarks reruns on every marks change. It reuses existing MarkItem views
 * in order, creates new ones only when needed, and releases any leftovers. _DestroyDialog
 * unsubscribes before releasing the items.
 */
using System.Collections.Generic;
using UnityEngine;


public sealed partial class MarkListDialog : Mineria.GUI.UIDialog{
PlayerState player;
List<MarkItem> items;
GameObject itemParent;
UILabel tipLabel;
UIScrollView scrollView;
MapLocationLink selectedLocation;

public MarkListDialog():base(){
}
protected void _InitializeDialog(PlayerState p0){
MarkListDialog.MarkListDialogContext context=new MarkListDialog.MarkListDialogContext();
context.owner=this;
player=p0;
// This subscription is removed in _DestroyDialog, so both must stay paired.
player.Marks.Marks.PropertyChanged+=this.OnMarksChanged;
this._backgroundMode=Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
this._fullScreenEffect=Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
context.dialogSize=ScreenInfo.GetSize();
context.background=this.DialogObject.GetChild<UISprite>("Base");
context.background.height=(int)context.dialogSize.y;
// The x value is half the screen width plus half the panel width. For example, 1920 wide with a
// 600 panel gives x = 1260.
this.DialogObject.transform.localPosition=new Vector3(context.dialogSize.x/2+context.background.width/2,0,this.DialogObject.transform.localPosition.z);
tipLabel=this.DialogObject.GetChild<UILabel>("Base","Labels","Label");
scrollView=this.DialogObject.GetChild<UIScrollView>("Base","Grid");
itemParent=scrollView.GetChild("Grid/ItemDataQiMark");
// The grid parent starts 102 below half the screen height: with a height of 1080, y = 540 - 102 =
// 438.
itemParent.transform.localPosition=new Vector3(0,context.dialogSize.y/2-102,0);
items=new List<MarkItem>();
this.RefreshMarks();
this.DialogObject.GetEventListener("Button Near/Button Close").onClick=context.OnNearButton;
this.DialogObject.GetEventListener("Button Far/Button Close").onClick=context.OnFarButton;
// The action is queued rather than called, so it runs on an update after setup finishes.
Mineria.Utils.UpdateManager.BeginInvoke(new System.Action(context.OnNearButton));
}
protected override void _DestroyDialog(){
player.Marks.Marks.PropertyChanged-=this.OnMarksChanged;
ReleaseItems(items);
base._DestroyDialog();
}
private void OnMarksChanged(object p0,System.ComponentModel.PropertyChangedEventArgs p1){
this.RefreshMarks();
}
private void SelectMark(MarkItem p0,GameObject p1){
if(p0!=null){
selectedLocation=p0.GetLocation();
}

// The highlight tweens over 0.2 seconds to the given object's position. A null p0 moves the
// highlight without changing selectedLocation.
scrollView.GetChild("Dialog Background Thin").SetActive(true);
TweenPosition.Begin(scrollView.GetChild("Dialog Background Thin"),0.2f,p1.transform.localPosition);
}
private void RefreshMarks(){
// Existing views move to temp and are taken from its front, so they are reused in order. Only
// views created here get click and drag wiring; reused ones keep the wiring they already have.
MarkListDialog.MarkRowContext row=default(MarkListDialog.MarkRowContext);List<MarkItem> temp=new List<MarkItem>(items);
items.Clear();
{for(int i=0;i<=player.Marks.Marks.Count-1;i++){row=new MarkListDialog.MarkRowContext();
row.owner=this;
row.markItem=null;
if(temp.Count>0){
row.markItem=temp[0];
temp.RemoveAt(0);
}else{
row.markItem=new MarkItem(itemParent);
row.markItem.UIObject.GetEventListener().onClick=row.OnItemClick;
{UIDragScrollView drag=row.markItem.UIObject.GetComponent<UIDragScrollView>();if(drag!=null){
drag.scrollView=scrollView;
}
}
}

row.markItem.SetLocation(player.Marks.Marks[i]);
items.Add(row.markItem);
}
}
bool found=false;
{int i;for(i=0;i<=items.Count-1;i++){float y=-338-234*(i/2);
float x;if(i%2==0){
x=-120;
}else{
x=120;
}

items[i].UIObject.transform.localPosition=new Vector3(x,y,0);
// Matching by location Id lets the highlight follow the same mark after a rebuild; only the first
// match is selected.
if(!found&&(selectedLocation!=null)&&selectedLocation.Id==items[i].GetLocation().Id){
this.SelectMark(items[i],items[i].UIObject);
found=true;
}
}
}
// If the selected mark no longer exists, the selection is cleared and the highlight is hidden.
if(!found&&(selectedLocation!=null)){
selectedLocation=null;
scrollView.GetChild("Dialog Background Thin").SetActive(false);
}

// Views left over beyond the current mark count are released here.
ReleaseItems(temp);
// The tip switches to the at-limit text once the count reaches MaxMarks. Both texts receive the
// count and the limit as arguments.
tipLabel.text=string.Format((PlayerState.Current.MaxMarks>items.Count)?Localization.Get("Mark.TipMarkAdd"):Localization.Get("Mark.TipMarkMax"),items.Count,PlayerState.Current.MaxMarks);
}
private void ReleaseItems(List<MarkItem> p0){
{int i;for(i=0;i<=p0.Count-1;i++){
MarkItem item=p0[i];
// ReleaseObject resets only this local copy; the list itself is cleared afterwards.
PrefabUtils.ReleaseObject<MarkItem>(ref item);
}
}
p0.Clear();
}
new public static MarkListDialog Open(PlayerState p0){
return Mineria.GUI.UIDialog.CreateDialog<MarkListDialog>(DialogHelper.GetRootObject(),"UIDialogQiMarksManagement",p0);
}
sealed partial class MarkListDialogContext{
internal Vector2 dialogSize;
internal UISprite background;
internal MarkListDialog owner;
public MarkListDialogContext(){
}
}
sealed partial class MarkRowContext{
internal MarkItem markItem;
internal MarkListDialog owner;
public MarkRowContext(){
}
}
}
