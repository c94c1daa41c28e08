public sealed partial class UnitDetailDialog
{
    private sealed partial class BackActionContext
    {
        internal Mineria.GUI.IHostedDialog CreateDialog(Mineria.GUI.IHostingDialog host, Mineria.GUI.IHostedDialog previous)
        {
            return OpenHosted(host, unit);
        }
    }

    private sealed partial class LevelUpContext
    {
        /// <summary>A troop's level is its technology's (GridCell.TypeId): the research tree opens at it.</summary>
        internal void OnLevelUpClick(UnityEngine.GameObject button)
        {
            TechnologyTreeDialog.OpenForTechnology(owner._host, NotificationList.Current.PrimaryTechTree, unit.TypeId);
        }
    }
}
