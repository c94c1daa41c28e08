/*
 * Holds one item's table row, mapped to columns through Column attributes, and derives display and
 * behaviour properties from its Effects attribute list. Every lookup goes through FindAttribute, a
 * linear scan that returns the first attribute with a given id. GetAttributeValue turns a missing
 * attribute into -1, and GetAttributeString turns one into null. Properties such as Name, IsUsable
 * and Price choose a formatting or pricing rule based on which attribute ids are present.
 */
using UnityEngine;

public sealed class ItemData2 {
  [Column("A")]
  public int ItemId;
  [Column("B")]
  public string NameKey;
  [Column("C")]
  public string DescriptionKey;
  [Column("D")]
  public ItemAttribute[] Effects;
  [Column("E")]
  public int MinLevel;
  [Column("F")]
  public int MaxStack;
  [Column("G")]
  public string IconName;
  [Exposed]
  public bool IsSpecial;


/// <summary>
/// Attribute 0 selects the format. Type 1 fills three placeholders, types 6 and 2 use the first of
/// two listed attributes that is present, and type 9 uses attribute 18. Any other type returns the
/// localized text unformatted. For type 1, attribute 15 is divided by 1000, so 2500 shows as 2.5.
/// </summary>
[Exposed]
public string Name{get { string l=Localization.Get(this.NameKey);switch(AttributeType){case 1: l=string.Format(l,TimeFormatter.Format(GetAttributeValue(9),TimeFormatter.FormatKind.xrt),ItemDefinition.FindById(GetAttributeValue(8)).Name,GetAttributeValue(15)/1000f);break;case 6: if(HasAttribute(16)){l=string.Format(l,GetAttributeValue(16));}else if(HasAttribute(17)){l=string.Format(l,TimeFormatter.Format(GetAttributeValue(17),TimeFormatter.FormatKind.xrt));}break;case 9: l=string.Format(l,GetAttributeValue(18));break;case 2: if(HasAttribute(20)){l=string.Format(l,GetAttributeValue(20));}else if(HasAttribute(18)){l=string.Format(l,GetAttributeValue(18));}break;}return l; }}


/// <summary>
/// Attribute 22's text acts as a template, with the plain Name passed as its single argument.
/// </summary>
[Exposed]
public string NameInPackage{get { string l=Name;if(HasAttribute(22)){l=TimeFormatter.Format(GetAttributeString(22),new object[]{l});}return l; }}


/// <summary>
/// Buffs show the name of the item whose id is in attribute 8 instead of their own name.
/// </summary>
[Exposed]
public string NameForInfoDialog{get { string l;if(IsBuff){l=ItemDefinition.FindById(GetAttributeValue(8)).Name;}else{l=Name;}return l; }}


[Exposed]
public bool IsResource{get { return HasAttribute(19); }}


[Exposed]
public bool IsBuff{get { return HasAttribute(8); }}


[Exposed]
public bool IsBookmark{get { return HasAttribute(21); }}


/// <summary>
/// Besides buffs, resources and bookmarks, four item ids are hard-coded as usable.
/// </summary>
[Exposed]
public bool IsUsable{get { bool l=IsBuff||IsResource||IsBookmark;if(!l){switch(ItemId){case 49:case 50:case 69:case 93:l=true;break;}}return l; }}


[Exposed]
public bool IsShopItem{get { return HasAttribute(23); }}


[Exposed]
public bool IsTimeSpeedup{get { return HasAttribute(17); }}


/// <summary>
/// Non-shop items cost 0. For bookmarks, the price doubles once per attribute-20 extras owned of
/// the kind chosen by attribute 21, capped at ReferralGraceSeconds. With base 100, attribute 20
/// equal to 5 and 12 extra marks, integer division gives 2 and the price is 400. Other attribute-21
/// values keep the base price.
/// </summary>
[Exposed]
public int Price{get { int l=0;if(IsShopItem){l=GetAttributeValue(11);if(IsBookmark){switch(GetAttributeValue(21)){case 0:l=(int)Mathf.Min(ConfigData.Current.ReferralGraceSeconds,l*Mathf.Pow(2,PlayerState.Current.TotalExtraMarks/GetAttributeValue(20)));break;case 1:l=(int)Mathf.Min(ConfigData.Current.ReferralGraceSeconds,l*Mathf.Pow(2,PlayerState.Current.TotalExtraStarredReports/GetAttributeValue(20)));break;case 2:l=(int)Mathf.Min(ConfigData.Current.ReferralGraceSeconds,l*Mathf.Pow(2,PlayerState.Current.TotalExtraStarredMails/GetAttributeValue(20)));break;}}}return l; }}


[Exposed]
public int AttributeType{get { return GetAttributeValue(0); }}

public bool IsAttributeType(int type){
return this.AttributeEquals(0,type);
}
public bool AttributeEquals(int id,int value){
return (this.GetAttributeValue(id)==value);
}
public string GetAttributeText(int index){
ItemAttribute attribute=this.FindAttribute(index);string rtnVal;if(attribute!=null){
rtnVal=attribute.GetDisplayText(this);
}else{
rtnVal=string.Empty;
}
return rtnVal;
}
/// <summary>
/// Effects must be non-null; when no id matches, the result is null.
/// </summary>
public ItemAttribute FindAttribute(int id){
// The first attribute whose Id matches wins.
ItemAttribute rtnVal=null;for(int i=0;i<Effects.Length;i++){if(Effects[i].Id==id){
rtnVal=Effects[i];
break;
}
}
return rtnVal;
}
public bool HasAttribute(int id){
return(this.FindAttribute(id)!=null);
}
/// <summary>
/// A missing attribute yields -1, so AttributeEquals(id, -1) is also true when the id is absent.
/// </summary>
public int GetAttributeValue(int id){
int value=-1;ItemAttribute attribute=this.FindAttribute(id);if(attribute!=null){value=attribute.Value;
}
return value;
}
public string GetAttributeString(int id){
string text=null;ItemAttribute attribute=this.FindAttribute(id);if(attribute!=null){text=attribute.Text;
}
return text;
}
}
