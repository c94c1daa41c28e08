/*
 * Mirrors a resource status object into the bar's displays. The constructor copies the load limits
 * and the crystal, mithril, gold and honor amounts, then subscribes to PropertyChanged so later
 * changes to those four amounts update the view. The load values are read only once. Honor shows
 * either a plain amount or, while counting up, an exchange text queued for a later update.
 * Disposal unregisters from the safe-area manager and removes the subscription.
 */
using ServiceHub.GUI.Control;
using System.ComponentModel;
using UnityEngine;


public sealed class ResourceBarView :ResourceViewBase{
IResourceStatus status;
long resourceLoad;
long goldLoad;
protected ResourceAnimation honorAnimation;
long honor;
bool countingUp;

public ResourceBarView(IResourceStatus p0,GameObject p1):base(p1){
this.SetResourceLoad(p0.ResourceLoad);
this.SetGoldLoad(p0.GoldLoad);
this.SetCrystal(p0.Crystal);
this.SetMithril(p0.Mithril);
this.SetGold(p0.Gold);
honorAnimation=p1.GetChild<ResourceAnimation>("HonorExchange");
this.SetHonor((long)p0.Honor);
status=p0;
status.PropertyChanged+=this.OnStatusChanged;
Mineria.GUI.SafeAreaManager.RegisterObject(p1,this.GetType().FullName,Mineria.GUI.SafeAreaManager.SafeAreaEdge.Right,8);
}
public long GetResourceLoad(){
return resourceLoad;
}
/// <summary>
/// One load value sets both the crystal and the mithril limits; gold has its own limit.
/// </summary>
public void SetResourceLoad(long p0){
resourceLoad=p0;
this.SetCrystalLimit(p0);
this.SetMithrilLimit(p0);
}
public long GetGoldLoad(){
return goldLoad;
}
public void SetGoldLoad(long p0){
this.SetGoldLimit(goldLoad=p0);
}
public long GetHonor(){
return honor;
}
public void SetHonor(long p0){
honor=p0;
this.UpdateHonorDisplay();
}
public bool IsAnimationVisible(){
return honorAnimation.gameObject.activeSelf;
}
public void SetAnimationVisible(bool p0){
honorAnimation.gameObject.SetActive(p0);
}
public bool IsCountingUp(){
return countingUp;
}
public void SetCountingUp(bool p0){
countingUp=p0;
this.UpdateHonorDisplay();
}
void UpdateHonorDisplay(){
// The exchange text is used only while counting up and when honor times ContinentDecayRate reaches
// at least 1. Otherwise the plain honor amount is shown.
if(countingUp&&(honor*ConfigData.Current.ContinentDecayRate>=1)){
// The call is deferred through UpdateManager, which is why ShowHonorExchange checks IsDisposed
// before touching the animation.
Mineria.Utils.UpdateManager.BeginInvoke(this.ShowHonorExchange);
}else{
this.ShowResource(honorAnimation,honor,honor);
}
}
private void OnStatusChanged(object p0,PropertyChangedEventArgs p1){
Mineria.Data.PropertyNameCollection p2=new Mineria.Data.PropertyNameCollection(p1);
if(p2.Contains("Crystal")){
this.SetCrystal(status.Crystal);
}
if(p2.Contains("Mithril")){
this.SetMithril(status.Mithril);
}
if(p2.Contains("Gold")){
this.SetGold(status.Gold);
}
if(p2.Contains("Honor")){
this.SetHonor((long)status.Honor);
}
}
protected override void _DisposeInternal(){
// Unregisters by the same type-name key used at registration.
Mineria.GUI.SafeAreaManager.UnregisterObjects(this.GetType().FullName);
if(status!=null){
status.PropertyChanged-=this.OnStatusChanged;
status=null;
}
}
void ShowHonorExchange(){
if(!this.IsDisposed){
// With honor 200 and a product of 2, the text reads "-200/2".
honorAnimation.SetNumber(string.Format("-{0}/{1}",honor,honor*ConfigData.Current.ContinentDecayRate));
}

}
}
