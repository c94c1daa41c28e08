using Mineria.Network;

public sealed partial class CityRelocateDialog
{
    private sealed partial class CityRelocateContext
    {
        /// <summary>
        /// Asks the server to move the city to the cell (CityStatusMessage), the busy mark shown until the reply;
        /// once moved, the map's blocks are loaded again around the city's new place. A refusal shows its error.
        /// </summary>
        internal void OnConfirm()
        {
            CityRelocateCallbackContext pending = new CityRelocateCallbackContext { context = this, target = Account.GetCurrent() };
            ServiceHub.Model.MapCell cell = owner.mapCell.MapCellPlaceHolder;
            new CityStatusMessage().Send(new GammaRecord { ContinentCode = cell.Continent.Code, cen = cell.X, ceo = cell.Y }).SetCallback((reply, change) =>
            {
                pending.target.CloseDialog();
                if (BaseResponse.SUCCESS(reply))
                {
                    PlayerState.Current.Gem -= pending.context.cost;
                    MapViewManager.Instance.RefreshContinentStates();
                    ServiceHub.Scene.MainScene.CenterOn(cell.Continent, cell.Center);
                }
                else
                {
                    MessageBox2.ShowBriefly((ServerErrorCode)reply.Error.Id);
                }
            });
        }
    }
}
