using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Lists what a technology needs, each row flagged met or not. Order is the building level, each
/// prerequisite, then crystal, mithril and gold costs above zero.
/// </summary>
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
// Setting the same instance again does nothing, so met flags aren't refreshed that way.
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
// Old rows are always disposed first. A null entry only clears them, and the container keeps its
// previous height.
this.ClearRows();
if(entry!=null){
BuildingDefinition building=ChestList.Current.__ncde9d3b3859ab7f61cc6d68a(entry.Requirements.fqi,entry.Requirements.fqj);
CostRow d=new CostRow(container.gameObject);
d.glt(string.Format(Localization.Get("Plant.exptext_1"),building.Name,entry.Requirements.fqj));
d.glu(PlayerState.Current.MainCity.ild(entry.Requirements.fqi,entry.Requirements.fqj));
d.owl().spriteName="mapicon091";
d.owl().width=88;
d.owl().height=84;
rows.Add(d);
{int i;if(entry.Prerequisites!=null){
for(i=0;i<=entry.Prerequisites.Length-1;i++){Technology tech=NotificationList.Current.chx(entry.Prerequisites[i].isy,entry.Prerequisites[i].isz);d=new CostRow(container.gameObject);
d.glt(string.Format(Localization.Get("Plant.exptext_1"),tech.Name,entry.Prerequisites[i].isz));
d.glu(BuildingState.IsRequirementMet(PlayerState.Current.Technologies,entry.Prerequisites[i]));
d.owl().spriteName="mapicon090";
d.owl().width=64;
d.owl().height=60;
rows.Add(d);
}
}
}
// Zero costs get no row.
if(entry.Requirements.fqf>0L){d=new CostRow(container.gameObject);
d.glt(entry.Requirements.fqf.ToString("N0"));
d.glu(PlayerState.Current.MainCity.CrystalAvailable>=entry.Requirements.fqf);
d.owl().spriteName="icon766";
d.owl().width=88;
d.owl().height=84;
rows.Add(d);
}
if(entry.Requirements.fqg>0L){d=new CostRow(container.gameObject);
d.glt(entry.Requirements.fqg.ToString("N0"));
d.glu(PlayerState.Current.MainCity.MithrilAvailable>=entry.Requirements.fqg);
d.owl().spriteName="icon365";
d.owl().width=88;
d.owl().height=84;
rows.Add(d);
}
if(entry.Requirements.fqk>0L){d=new CostRow(container.gameObject);
d.glt(entry.Requirements.fqk.ToString("N0"));
d.glu(PlayerState.Current.MainCity.GoldAvailable>=entry.Requirements.fqk);
d.owl().spriteName="icon532";
d.owl().width=88;
d.owl().height=84;
rows.Add(d);
}
{int i;for(i=0;i<=rows.Count-1;i++){rows[i].UIObject.transform.localPosition=new Vector3(0,-164-i*128,0);}
}
// Height covers every row plus one extra 128; for example, 4 rows give 640.
container.height=128*rows.Count+128;
}

}
}
