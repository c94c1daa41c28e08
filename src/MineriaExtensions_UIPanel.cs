/// <summary>
/// Names of prefabs and of the children that panels are built from.
/// </summary>
public static class MineriaExtensions_UIPanel
{
    public const string Pattern_Prefab_CustomDialog = "Dialog/CustomDialog";
    public const string Pattern_Prefab_Bag = "Dialog/Bag";
    public const string Pattern_TestWindow_Dialog = "Dialog/TestWindow";
    public const string Pattern_Background = "Background";
    public const string Pattern_Container = "Container";
    public const string Pattern_Label = "Label";
    public const string Pattern_ListView = "ListView";
    public const string Pattern_Title = "Title";

    public static class RichLabel
    {
        public const string Name = "RichLabel";
    }
}
