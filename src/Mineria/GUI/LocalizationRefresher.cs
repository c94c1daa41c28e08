using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// Shows the texts again in the current language.
    /// </summary>
    public static class LocalizationRefresher
    {
        /// <summary>
        /// Every UILocalize under root (the whole UI when root is null) sets its text again.
        /// </summary>
        public static void Refresh(GameObject root)
        {
            if (root == null)
                root = DialogHelper.GetRootObject();
            if (root != null)
                root.BroadcastMessage("OnLocalize", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
