using Mineria.GUI;
using UnityEngine;

public sealed partial class ItemAmountDialog
{
    private sealed partial class AmountOptionContext
    {
        internal void OnAmountOption()
        {
            context.owner.SelectAmount(amount);
        }

        /// <summary>
        /// The button shows the amount it uses.
        /// </summary>
        internal void OnAmountOption(GameObject button)
        {
            UILabel label = button.GetChild<UILabel>("Label");
            label.text = label.text + " " + amount;
        }
    }

    private sealed partial class DialogContext
    {
        /// <summary>
        /// Uses one; with none held the use is refused here, before anything is sent.
        /// </summary>
        internal void OnPrimaryOption()
        {
            if (owner._item.Amount < 1)
                MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT);
            else
                owner.SelectAmount(1);
        }

        internal void OnPrimaryOption(GameObject button)
        {
            button.Grayscale(owner._item.Amount < 1);
        }

        /// <summary>
        /// Shows the item's details beside the options, once the options are placed.
        /// </summary>
        internal void Execute()
        {
            if (!owner.IsDisposed)
                owner._infoDialog = ItemInfoDialog.OpenForItem(new Rect(optionsPanel.xMax, optionsPanel.y, optionsPanel.width, optionsPanel.height), owner._item, owner.LightDismissLayer);
        }
    }
}
