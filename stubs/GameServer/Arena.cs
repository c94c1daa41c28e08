// Stand-in for the game's server: the continent's arena, its daily signup and who signed up.
using System;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// Puts the arena into the player's state: its day and tournament, and the account's signup, open
        /// for SignupSeconds from the server's start.
        /// </summary>
        private void ArenaInto(PlayerState player)
        {
            ArenaState arena = world.Arena;
            player.Continent.Arena = new global::Arena { CycleId = arena.CycleId, DayId = arena.DayId, TournamentFactions = arena.TournamentFactions, TournamentSignupEnd = world.Started.AddSeconds(arena.TournamentSignupSeconds), TournamentEnd = world.Started.AddSeconds(arena.TournamentSeconds) };
            player.ArenaSignupEnd = world.Started.AddSeconds(arena.SignupSeconds);
            player.IsArenaSignupEnabled = player.ArenaSignupEnd > DateTime.UtcNow;
            player.IsArenaSignedUp = arena.Signed.Contains(player.PlayerId);
        }

        /// <summary>
        /// 1302 signs up the player or guild TargetId names for the day's arena battle.
        /// </summary>
        private int[] ArenaSignup(EventsRequest request)
        {
            if (!world.Arena.Signed.Contains(request.TargetId))
            {
                world.Arena.Signed.Add(request.TargetId);
            }
            return new[] { 704 };
        }
    }
}
