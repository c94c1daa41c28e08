/*
 * Builds a vertical list of requirement rows for one Technology inside a UI widget. The rows are
 * the unlocking building and level, each prerequisite technology, and each resource cost above
 * zero. Each row is marked met or unmet against the player's main city or technologies. SetEntry
 * rebuilds only when a different object is passed. Every rebuild disposes the old rows first, and
 * disposing the view clears them as well. Rows are stacked downward and the container is resized
 * to fit them.
 */
using System.Collections.Generic;
using UnityEngine;


public sealed class CostListView:Mineria.Data.DisposableObject{
List<CostRow> rows;
UIWidget container;
Technology entry;

public CostListView(UIWidget p0){
this.container=p0;
rows=new List<CostRow>();
}
public UIWidget GetContainer(){
return container;
}
public Technology GetEntry(){
return entry;
}
public void SetEntry(Technology p0){
// This is a reference comparison: passing the same instance again does not rebuild even if its
// data changed. Passing null clears the rows.
if(!object.ReferenceEquals(entry,p0)){
entry=p0;
this.BuildRows();
}
}
protected override void _DisposeInternal(){
this.ClearRows();
}
private void ClearRows(){
{int i;for(i=0;i<=rows.Count-1;i++){
PrefabUtils.DisposeObject<CostRow>(rows[i]);
}
}
rows.Clear();
}
private void BuildRows(){
this.ClearRows();
// With a null entry the list stays empty and the container keeps its previous height.
if(entry!=null){
// The first row is always the building unlock, marked met according to the main city's HasResource
// for that type and level.
BuildingDefinition building=ChestList.Current.GetBuilding(entry.Requirements.unlockType,entry.Requirements.unlockLevel);
CostRow d=new CostRow(container.gameObject);
d.SetText(string.Format(Localization.Get("Plant.exptext_1"),building.Name,entry.Requirements.unlockLevel));
d.SetMet(PlayerState.Current.MainCity.HasResource(entry.Requirements.unlockType,entry.Requirements.unlockLevel));
d.GetIcon().spriteName="mapicon091";
d.GetIcon().width=88;
d.GetIcon().height=84;
rows.Add(d);
{int i;if(entry.Prerequisites!=null){
// One row per prerequisite, labelled with the technology name and its SecondaryColumn value in the
// same format string as the building row.
for(i=0;i<=entry.Prerequisites.Length-1;i++){Technology tech=NotificationList.Current.GetTechnology(entry.Prerequisites[i].PrimaryColumn,entry.Prerequisites[i].SecondaryColumn);d=new CostRow(container.gameObject);
d.SetText(string.Format(Localization.Get("Plant.exptext_1"),tech.Name,entry.Prerequisites[i].SecondaryColumn));
d.SetMet(BuildingState.IsRequirementMet(PlayerState.Current.Technologies,entry.Prerequisites[i]));
d.GetIcon().spriteName="mapicon090";
d.GetIcon().width=64;
d.GetIcon().height=60;
rows.Add(d);
}
}
}
// Cost rows appear only for positive costs. costMetal is checked against CrystalAvailable,
// costMineral against MithrilAvailable and costEnergy against GoldAvailable.
if(entry.Requirements.costMetal>0L){d=new CostRow(container.gameObject);
d.SetText(entry.Requirements.costMetal.ToString("N0"));
d.SetMet(PlayerState.Current.MainCity.CrystalAvailable>=entry.Requirements.costMetal);
d.GetIcon().spriteName="icon766";
d.GetIcon().width=88;
d.GetIcon().height=84;
rows.Add(d);
}
if(entry.Requirements.costMineral>0L){d=new CostRow(container.gameObject);
d.SetText(entry.Requirements.costMineral.ToString("N0"));
d.SetMet(PlayerState.Current.MainCity.MithrilAvailable>=entry.Requirements.costMineral);
d.GetIcon().spriteName="icon365";
d.GetIcon().width=88;
d.GetIcon().height=84;
rows.Add(d);
}
if(entry.Requirements.costEnergy>0L){d=new CostRow(container.gameObject);
d.SetText(entry.Requirements.costEnergy.ToString("N0"));
d.SetMet(PlayerState.Current.MainCity.GoldAvailable>=entry.Requirements.costEnergy);
d.GetIcon().spriteName="icon532";
d.GetIcon().width=88;
d.GetIcon().height=84;
rows.Add(d);
}
{int i;for(i=0;i<=rows.Count-1;i++){rows[i].UIObject.transform.localPosition=new Vector3(0,-164-i*128,0);}
}
// Rows sit at y = -164 - 128*i, so with 3 rows the last is at -420. The height is 128 per row plus
// 128, which gives 512 here.
container.height=128*rows.Count+128;
}

}
}
