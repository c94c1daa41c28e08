using Mineria.Data;
using UnityEngine;

namespace ServiceHub.GUI.Control
{
    /// <summary>
    /// The three resource figures of a bar, each shown against its load: crystal and mithril against
    /// the resource load, gold against the gold load.
    /// </summary>
    public abstract class ResourceViewBase : DisposableObject
    {
        ResourceAnimation crystal, mithril, gold;
        /// <summary>
        /// Each figure remembers its value and its limit, so setting one redraws with the other's
        /// last known value. Limits stay 0 until they are set.
        /// </summary>
        long crystalValue, mithrilValue, goldValue, crystalLimit, mithrilLimit, goldLimit;

        protected ResourceViewBase(GameObject root)
        {
            // The root must have children named Crystal, Mithril and Gold.
            crystal = root.GetChild<ResourceAnimation>("Crystal");
            mithril = root.GetChild<ResourceAnimation>("Mithril");
            gold = root.GetChild<ResourceAnimation>("Gold");
        }

        protected void ShowResource(ResourceAnimation animation, long value, long limit)
        {
            animation.UpdateResource(value, limit, 0.5f);
        }

        /// <summary>
        /// Each setter stores the new value inside the argument list and then redraws that one
        /// figure.
        /// </summary>
        protected void SetCrystal(long value) { ShowResource(crystal, crystalValue = value, crystalLimit); }
        protected void SetCrystalLimit(long limit) { ShowResource(crystal, crystalValue, crystalLimit = limit); }
        protected void SetMithril(long value) { ShowResource(mithril, mithrilValue = value, mithrilLimit); }
        protected void SetMithrilLimit(long limit) { ShowResource(mithril, mithrilValue, mithrilLimit = limit); }
        protected void SetGold(long value) { ShowResource(gold, goldValue = value, goldLimit); }
        protected void SetGoldLimit(long limit) { ShowResource(gold, goldValue, goldLimit = limit); }
    }
}
