using System;
using Mineria.Network;

namespace ServiceHub.Model
{
    /// <summary>
    /// An item the player holds: Amount of the item Type, whose row in the game data is Info.
    /// </summary>
    public class Item
    {
        [Column("A")]
        public int Type;

        [Column("B")]
        public int Amount;

        [Column("C")]
        public int Index;

        [Column("D")]
        public int Rarity;

        [Column("E")]
        public DateTime? ExpireTime;

        /// <summary>The item's row in the game data.</summary>
        public ItemData2 Info
        {
            get { return PlayerStats.Current.GetItem(Type); }
        }

        [Exposed]
        public bool IsExpired
        {
            get { return ExpireTime.HasValue && ExpireTime.Value < ServerClock.UtcNow(); }
        }

        /// <summary>
        /// What the bag offers for this item: use it if usable, and use several while more than one is held.
        /// </summary>
        public ItemAction[] GetActionForBag()
        {
            if (!Info.IsUsable)
                return new ItemAction[0];
            return Amount > 1 ? new[] { ItemAction.Use, ItemAction.Use_Multiple } : new[] { ItemAction.Use };
        }

        /// <summary>
        /// Asks the server to use count items of the type; on its answer the player's count is lowered
        /// and the player's state read again for the item's effect.
        /// </summary>
        public static void UseItem(PlayerState state, int type, int count)
        {
            new InventoryRequest().Send(new GammaRecord { cen = type, Amount = count }).SetCallback((reply, connection) =>
            {
                if (!BaseResponse.SUCCESS(reply))
                {
                    MessageBox2.ShowBriefly(reply);
                    return;
                }
                state.UseItem(type, count);
                state.RefreshState(0, null);
            });
        }
    }
}
