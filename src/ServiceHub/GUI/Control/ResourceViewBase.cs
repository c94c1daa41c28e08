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
        long crystalValue, mithrilValue, goldValue, crystalLimit, mithrilLimit, goldLimit;

        protected ResourceViewBase(GameObject root)
        {
            crystal = root.GetChild<ResourceAnimation>("Crystal");
            mithril = root.GetChild<ResourceAnimation>("Mithril");
            gold = root.GetChild<ResourceAnimation>("Gold");
        }

        protected void deh(ResourceAnimation animation, long value, long limit)
        {
            animation.UpdateResource(value, limit, 0.5f);
        }

        protected void deh(long value) { deh(crystal, crystalValue = value, crystalLimit); }
        protected void dek(long limit) { deh(crystal, crystalValue, crystalLimit = limit); }
        protected void dej(long value) { deh(mithril, mithrilValue = value, mithrilLimit); }
        protected void dei(long limit) { deh(mithril, mithrilValue, mithrilLimit = limit); }
        protected void del(long value) { deh(gold, goldValue = value, goldLimit); }
        protected void dem(long limit) { deh(gold, goldValue, goldLimit = limit); }
    }
}
