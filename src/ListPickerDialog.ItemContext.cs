using UnityEngine;

public sealed partial class ListPickerDialog
{
    private sealed partial class ItemContext
    {
        /// <summary>
        /// Centres the map on the location, when it lies on the player's continent.
        /// </summary>
        internal void JumpToLocation()
        {
            Continent continent = PlayerState.Current.Continent;
            if (continent != null && continent.Code == item.ContinentCode)
                ServiceHub.Scene.MainScene.JumpTo(continent, new Vector2(item.X, item.Y));
        }

        /// <summary>
        /// Labels the location's button with its cell.
        /// </summary>
        internal void LabelButton(GameObject button)
        {
            button.GetChild<UILabel>("Label").text = item.X + ":" + item.Y;
        }
    }
}
