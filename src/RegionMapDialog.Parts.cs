using UnityEngine;

public sealed partial class RegionMapDialog
{
    /// <summary>How far the region map is zoomed: the whole region, closer in, or out to the continents' overview.</summary>
    private enum ZoomState
    {
        Normal,
        ZoomedIn,
        Overview,
    }

    private sealed partial class DialogBindings
    {
        /// <summary>Brings the map back to the region fitted to the screen.</summary>
        internal void FitRegion()
        {
            if (!Owner.IsDisposed)
                Mineria.Utils.UpdateManager.BeginCoroutine(Owner.ZoomTween(Owner.fitScale));
        }

        internal void FitRegion(GameObject button)
        {
            FitRegion();
        }

        /// <summary>Closes the region map.</summary>
        internal void CloseMap(GameObject button)
        {
            Owner.CloseDialog();
            if (Callback != null)
                Callback();
        }

        /// <summary>Shows the player's own region.</summary>
        internal void ShowOwnRegion(GameObject button)
        {
            Owner.SetCurrentRegion(PlayerState.Current.Continent);
        }

        /// <summary>Jumps the view to typed coordinates of the region.</summary>
        internal void OpenTeleport(GameObject button)
        {
            TeleportDialog.CreateTeleportDialog(Owner.GetCurrentRegion());
        }

        /// <summary>Zooms out to the continents' overview.</summary>
        internal void ZoomOutToOverview(GameObject button)
        {
            Mineria.Utils.UpdateManager.BeginCoroutine(Owner.ZoomTween(Owner.mapControl.GetMinScale()));
        }

        /// <summary>Shows or hides the guilds' overlay.</summary>
        internal void ToggleOverlay(GameObject button)
        {
            Owner.SetOverlayVisible(!Owner.IsOverlayVisible());
        }
    }
}
