using System.Collections.Generic;
using System.Linq;
using ServiceHub.Model;
using UnityEngine;

namespace ServiceHub.Scene
{
    /// <summary>
    /// The player's marches on the main scene's map: one child an army, moved on each frame to where the army
    /// is now, its label the army's name, state, seconds left of its leg and the crystal it carries; a tap opens ArmyActionDialog. An army
    /// the server sent anew, or one no longer out (home), is passed to the map view for its march line.
    /// </summary>
    internal sealed class MapArmies : IUpdatable
    {
        private readonly GameObject map;
        private readonly float cellPixels;
        private readonly Dictionary<string, GameObject> shown = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, Army> known = new Dictionary<string, Army>();

        public MapArmies(GameObject map, float cellPixels)
        {
            this.map = map;
            this.cellPixels = cellPixels;
        }

        public void OnUpdate()
        {
            HashSet<string> marching = new HashSet<string>();
            foreach (Army army in PlayerState.Current.Report.Armies.ToArray())
            {
                string id = army.ArmyID;
                if (army.Continent.MarchingArmies[id] != (army.IsMarching ? army : null))
                    MapViewManager.Instance.RefreshArmyContinent(army);
                known[id] = army;
                if (!army.IsMarching)
                    continue;
                marching.Add(id);
                GameObject view;
                if (!shown.TryGetValue(id, out view) || view == null)
                {
                    view = shown[id] = PrefabUtils.AddPrefabChild("Map/Army", map);
                    view.name = "Army " + id;
                    UIEventListener.Get(view).onClick = clicked => ArmyActionDialog.OpenForArmy(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), PlayerState.Current.Report.Armies.FirstOrDefault(each => each.ArmyID == id));
                }
                Vector2 offset = (army.CurrentDisplayLocation - MainScene.GetWorldPoint()) * cellPixels;
                view.transform.localPosition = new Vector3(offset.x, offset.y, 0f);
                view.GetChild<UILabel>("Label").text = string.Format("{0} {1} {2} {3}", army.Name, army.State, Mathf.CeilToInt(army.RemainingTime), army.Crystal);
            }
            foreach (string id in new List<string>(shown.Keys))
            {
                if (!marching.Contains(id))
                {
                    Object.Destroy(shown[id]);
                    shown.Remove(id);
                }
            }
            foreach (Army army in known.Values.ToArray())
            {
                if (!PlayerState.Current.Report.Armies.Any(each => each.ArmyID == army.ArmyID))
                {
                    known.Remove(army.ArmyID);
                    army.State = ArmyState.Arrived;
                    MapViewManager.Instance.RefreshArmyContinent(army);
                }
            }
        }
    }
}
