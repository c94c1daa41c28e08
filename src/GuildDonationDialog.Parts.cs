public sealed partial class GuildDonationDialog
{
    // One per donation option: sets its button up, and donates it when tapped.
    private sealed partial class ButtonContext
    {
        /// <summary>
        /// In each pair, the overload taking a GameObject prepares the button and the parameterless
        /// one donates. All four do the same thing with this context's item.
        /// </summary>
        internal void OnCrystal(UnityEngine.GameObject button) { owner.SetupButton(button, item); }
        internal void OnCrystal() { owner.Donate(item); }
        internal void OnMithril(UnityEngine.GameObject button) { owner.SetupButton(button, item); }
        internal void OnMithril() { owner.Donate(item); }
        internal void OnGold(UnityEngine.GameObject button) { owner.SetupButton(button, item); }
        internal void OnGold() { owner.Donate(item); }
        internal void OnGem(UnityEngine.GameObject button) { owner.SetupButton(button, item); }
        internal void OnGem() { owner.Donate(item); }
    }
}
