using Mineria.Network;

public sealed partial class ContinentMapControl
{
    private sealed partial class LoadContinentContext
    {
        /// <summary>Takes the continent's regions from the reply and draws the map again with them.</summary>
        internal void OnRegionsReceived(DeltaRecord response, PropertyChange connection)
        {
            if (Owner.IsDisposed || !BaseResponse.SUCCESS(response) || response.Map == null || Owner.mContinent == null || Owner.mContinent.Code != ContinentName)
                return;
            Owner.mContinent.ccv = response.Map;
            Owner.Rebuild();
        }
    }
}
