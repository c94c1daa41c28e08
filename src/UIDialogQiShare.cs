/*
 * Lets the player edit a coat of arms by picking a shape, a colour and a symbol from three
 * horizontal scrolling grids built from DailyDeals.Current. The int passed to Open is unpacked
 * twice, into a confirmed copy and an editing copy. Item clicks change only the editing copy,
 * through small handler objects that each hold their owner and a byte value. UpdateSelection then
 * moves the three ticks and refreshes the preview. The close button copies the editing emblem into
 * the confirmed one and closes the dialog, so GetConfirmedEmblem reflects edits only after that
 * button is used.
 */
using UnityEngine;


public sealed class EmblemPickerDialog : Mineria.GUI.UIDialog{
GameObject shapeTick;
GameObject colorTick;
GameObject symbolTick;
CoatOfArms confirmedEmblem;
CoatOfArms editingEmblem;
EmblemPreview preview;

public EmblemPickerDialog():base(){
}
public CoatOfArms GetConfirmedEmblem(){
return confirmedEmblem;
}
protected void _InitializeDialog(int p0){
this._backgroundMode=Mineria.GUI.UIDialog.BackgroundMode.BlockedAndTapToDismiss;
shapeTick=this.DialogObject.GetChild("Shape","Tick");
colorTick=this.DialogObject.GetChild("Color","Tick");
symbolTick=this.DialogObject.GetChild("Symbol","Tick");
preview=new EmblemPreview(this.DialogObject.GetChild("Preview"));
{UIScrollView shapeGrid=this.DialogObject.GetChild<UIScrollView>("Shape","Grid");
byte i;
EmblemPickerDialog.ShapeItemHandler handler=default(EmblemPickerDialog.ShapeItemHandler);for(i=0;i<DailyDeals.Current.keu.Length;i++){handler=new EmblemPickerDialog.ShapeItemHandler();
handler.owner=this;
GameObject item=PrefabUtils.AddPrefabChild("Universal/UIDialogQiSprite",shapeGrid.gameObject);item.GetComponent<UIDragScrollView>().scrollView=shapeGrid;
// Shape i sits at x = 200*i on the row at y = 192, so shape 3 is at x = 600.
item.transform.localPosition=new Vector3(200*i,192,0);
Mineria.GUI.UIPrefabLoader loader=item.GetComponent<Mineria.GUI.UIPrefabLoader>();
loader.Prefab=DailyDeals.Current.keu[i];
handler.shapeIndex=i;
item.GetEventListener().onClick=handler.OnClick;
}

// The grid width is 200 per entry plus 80; with 10 shapes it is 2080.
MineriaExtensions.GetChild<UIWidget>(shapeGrid,"Grid/Flip Horizontally").width=200*DailyDeals.Current.keu.Length+80;
}
{UIScrollView symbolGrid=this.DialogObject.GetChild<UIScrollView>("Symbol","Grid");
byte i;
EmblemPickerDialog.SymbolItemHandler handler=default(EmblemPickerDialog.SymbolItemHandler);for(i=0;i<DailyDeals.Current.SymbolsArray.Length;i++){handler=new EmblemPickerDialog.SymbolItemHandler();
handler.owner=this;
GameObject item=PrefabUtils.AddPrefabChild("Universal/UIDialogQiSprite",symbolGrid.gameObject);item.GetComponent<UIDragScrollView>().scrollView=symbolGrid;
item.transform.localPosition=new Vector3(200*i,-324,0);
Mineria.GUI.UIPrefabLoader loader=item.GetComponent<Mineria.GUI.UIPrefabLoader>();
loader.Prefab=DailyDeals.Current.SymbolsArray[i].iqo;
{UISprite sprite=item.GetComponent<UISprite>();sprite.width=176;
// Shapes and colours store their list index, but symbols store the entry's own iqp value. That is
// why UpdateSelection has to search for the matching symbol.
sprite.height=176;}handler.symbolIndex=DailyDeals.Current.SymbolsArray[i].iqp;
item.GetEventListener().onClick=handler.OnClick;
}

MineriaExtensions.GetChild<UIWidget>(symbolGrid,"Grid/Flip Horizontally").width=200*DailyDeals.Current.kev.Length+80;
}
{UIScrollView colorGrid=this.DialogObject.GetChild<UIScrollView>("Color","Grid");
byte i;
EmblemPickerDialog.ColorItemHandler handler=default(EmblemPickerDialog.ColorItemHandler);for(i=0;i<DailyDeals.Current.kew.Length;i++){handler=new EmblemPickerDialog.ColorItemHandler();
handler.owner=this;
GameObject item=PrefabUtils.AddPrefabChild("Universal/UIDialogQiSprite",colorGrid.gameObject);item.GetComponent<UIDragScrollView>().scrollView=colorGrid;
item.transform.localPosition=new Vector3(200*i,-68,0);
{UISprite sprite=item.GetComponent<UISprite>();sprite.spriteName="Clame";
sprite.width=128;
// The swatch is tinted from the entry's four fields in Color32 order: red, green, blue, alpha.
sprite.height=128;sprite.color=new Color32((byte)DailyDeals.Current.kew[i].fmc,(byte)DailyDeals.Current.kew[i].fmd,(byte)DailyDeals.Current.kew[i].fme,(byte)DailyDeals.Current.kew[i].fmb);}handler.colorIndex=i;
item.GetEventListener().onClick=handler.OnClick;
}

MineriaExtensions.GetChild<UIWidget>(colorGrid,"Grid/Flip Horizontally").width=200*DailyDeals.Current.kew.Length+80;
}
// Separate Unpack calls feed the two fields; edits go to editingEmblem while confirmedEmblem keeps
// the opened value until OnCloseClicked.
confirmedEmblem=CoatOfArms.Unpack(p0);
editingEmblem=CoatOfArms.Unpack(p0);
UpdateSelection();
this.DialogObject.GetEventListener("Button Near/Button Close").onClick=OnCloseClicked;
}
private void UpdateSelection(){
Vector3 position=shapeTick.transform.localPosition;
// Ticks move 200 per index to match the item spacing, so colour index 2 puts its tick at x = 400.
position.x=200*editingEmblem.ShapeIndex;
shapeTick.transform.localPosition=position;
position=colorTick.transform.localPosition;
position.x=200*editingEmblem.ColorIndex;
colorTick.transform.localPosition=position;
{position=symbolTick.transform.localPosition;
// The symbol tick uses the index of the entry whose iqp matches. If none matches, x keeps its
// previous value; if several match, the last one wins.
int i;for(i=0;i<DailyDeals.Current.SymbolsArray.Length;i++){if(DailyDeals.Current.SymbolsArray[i].iqp==editingEmblem.SymbolIndex){position.x=200*i;}
}
}
symbolTick.transform.localPosition=position;
preview.Show(editingEmblem);
}
new public static EmblemPickerDialog Open(int a){
return Mineria.GUI.UIDialog.CreateDialog<EmblemPickerDialog>(DialogHelper.GetRootObject(),"UIDialogQiShare",a);
}

private void OnCloseClicked(GameObject p0){
confirmedEmblem=editingEmblem;
this.CloseDialog();
}
/// <summary>
/// One handler per grid item holds the owner and that item's value for its click.
/// </summary>
sealed class ShapeItemHandler{
internal byte shapeIndex;
internal EmblemPickerDialog owner;
public ShapeItemHandler(){
}
internal void OnClick(GameObject e){
// Writes the stored value into the owner's editing emblem, then redraws the ticks and the preview.
owner.editingEmblem.ShapeIndex=shapeIndex;
owner.UpdateSelection();
}
}
sealed class SymbolItemHandler{
internal byte symbolIndex;
internal EmblemPickerDialog owner;
public SymbolItemHandler(){
}
internal void OnClick(GameObject e){
owner.editingEmblem.SymbolIndex=symbolIndex;
owner.UpdateSelection();
}
}
sealed class ColorItemHandler{
internal byte colorIndex;
internal EmblemPickerDialog owner;
public ColorItemHandler(){
}
internal void OnClick(GameObject e){
owner.editingEmblem.ColorIndex=colorIndex;
owner.UpdateSelection();
}
}
}
