public sealed partial class MapCellDialog
{
    private sealed partial class FactionRowState
    {
        internal void OnFactionClick(UnityEngine.GameObject button)
        {
            MessageBox2.ShowBriefly(PlayerState.GetFactionName(Faction));
        }
    }

    private sealed partial class LordRowState
    {
        internal void OnFactionClick(UnityEngine.GameObject button)
        {
            MessageBox2.ShowBriefly(Owner._cell.Lord.FactionName);
        }

        /// <summary>Takes the lord's power from the reply, then shows the dialog again.</summary>
        internal void OnLordLoaded(DeltaRecord response, PropertyChange connection)
        {
            if (Owner.IsDisposed)
                return;
            // This child is hidden after any reply, whether or not it succeeded.
            MineriaExtensions.GetChild((UnityEngine.MonoBehaviour)Owner._background, new object[] { MessageFactory.LookupString(1648886668) }).SetActive(false);
            if (BaseResponse.SUCCESS(response))
            {
                Owner._cell.Lord.Power = response.Value;
                // The stored power is marked cached before Refresh redraws the dialog with it.
                Owner._cell.Lord.IsCached = true;
                Owner.Refresh();
            }
        }
    }

    private sealed partial class LordRowData
    {
        internal void OnLordClick(UnityEngine.GameObject button)
        {
            LordInfoViewer.VisitCity(Lord);
        }
    }
}
