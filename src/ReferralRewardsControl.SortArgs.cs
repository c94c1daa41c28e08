using System;

internal sealed partial class ReferralRewardsControl
{
    private sealed partial class SortArgs
    {
        /// <summary>
        /// Puts the snapshot back into the emptied list, in the order of referral.
        /// </summary>
        internal void Restore()
        {
            if (owner.IsDisposed)
                return;
            Array.Sort(Items, CompareByReferDate);
            owner.referrals.AddRange(Items);
        }
    }
}
