using UnityEngine;

public sealed partial class ArenaStatusButton
{
    /// <summary>
    /// The prompts' closing: each marks its prompt as seen under the key OnUpdate reads, so it shows once;
    /// a yes goes on as a tap on the button.
    /// </summary>
    private sealed partial class ArenaPromptContext
    {
        internal void OnTournamentPromptClosed(int button)
        {
            Closed(string.Format("DailyPVP_Bubble_c{0}_s{1}", continent.Id, PlayerState.Current.Faction), button);
        }

        internal void OnSoloPromptClosed(int button)
        {
            Closed(string.Format("DailyPVP_Bubble_c{0}_d{1}", PlayerState.Current.Continent.Arena.CycleId, PlayerState.Current.Continent.Arena.DayId), button);
        }

        internal void OnGuildPromptClosed(int button)
        {
            Closed(string.Format("DailyPVP_Bubble_c{0}_d{1}", PlayerState.Current.CurrentGuild.Continent.Arena.CycleId, PlayerState.Current.CurrentGuild.Continent.Arena.DayId), button);
        }

        private void Closed(string key, int button)
        {
            PlayerPrefs.SetInt(key, 1);
            if (button == 0)
                owner.OnClick(owner.buttonObject);
        }
    }
}
