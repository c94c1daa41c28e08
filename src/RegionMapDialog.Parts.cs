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
        internal void ckk()
        {
            if (!Owner.IsDisposed)
                Mineria.Utils.UpdateManager.BeginCoroutine(Owner.ZoomTween(Owner.fitScale));
        }

        internal void ckk(GameObject button)
        {
            ckk();
        }

        /// <summary>Closes the region map.</summary>
        internal void ckl(GameObject button)
        {
            Owner.CloseDialog();
            if (Callback != null)
                Callback();
        }

        /// <summary>Shows the player's own region.</summary>
        internal void ckm(GameObject button)
        {
            Owner.SetCurrentRegion(PlayerState.Current.Continent);
        }

        /// <summary>Jumps the view to typed coordinates of the region.</summary>
        internal void ckn(GameObject button)
        {
            TeleportDialog.CreateTeleportDialog(Owner.GetCurrentRegion());
        }

        /// <summary>Zooms out to the continents' overview.</summary>
        internal void cko(GameObject button)
        {
            Mineria.Utils.UpdateManager.BeginCoroutine(Owner.ZoomTween(Owner.mapControl.GetMinScale()));
        }

        /// <summary>Shows or hides the guilds' overlay.</summary>
        internal void ckp(GameObject button)
        {
            Owner.SetOverlayVisible(!Owner.IsOverlayVisible());
        }
    }
}
