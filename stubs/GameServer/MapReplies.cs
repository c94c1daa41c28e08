// Stand-in for the game's server: the world map (a block's cells and the armies on it) and the marches.
using System;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// The cells of the continent's block (32 by 32 cells) and the armies that stand in it.
        /// </summary>
        private int[] Block(ReadRequest read, ReadResponse reply)
        {
            bool inBlock(int x, int y) => read.ContinentID == world.Continent.Name && x >= 0 && y >= 0 && x / 32 == read.BlockX && y / 32 == read.BlockY;
            reply.MapCells = world.Continent.Cells.Where(cell => inBlock(cell.X, cell.Y)).Select(MapCellOf).ToArray();
            reply.Armies = world.Armies.Where(army => army.State == ArmyState.Idle && inBlock(army.X, army.Y)).Select(ArmyOf).ToArray();
            return None;
        }

        /// <summary>
        /// The continent's regions (410): each region's faction and guild are those of the first city standing
        /// in it; the player's own region is the player's guild's homeland.
        /// </summary>
        private int[] Sections(string continent, DeltaRecord reply)
        {
            if (continent != world.Continent.Name)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            int size = world.Tables["SectionSize"];
            MapCell2[][] regions = new MapCell2[world.Continent.Width / size][];
            for (int x = 0; x < regions.Length; x++)
            {
                regions[x] = new MapCell2[world.Continent.Height / size];
                for (int y = 0; y < regions[x].Length; y++)
                {
                    Cell city = world.Continent.Cells.Find(cell => cell.Type == 1 && cell.Owner != null && cell.X / size == x && cell.Y / size == y);
                    ServiceHub.Model.LordInfo lord = city == null ? null : LordInfo(city.Owner);
                    regions[x][y] = MapCell2.CreateEmpty(continent, x, y);
                    regions[x][y].coh = lord == null ? -1 : lord.Faction;
                    regions[x][y].cov = lord == null ? null : lord.GuildInfo;
                    regions[x][y].IsGuildHomeland = city != null && city.Owner == world.Account.PlayerId;
                    regions[x][y].FriendFoeType = lord == null ? -1 : city.Owner == world.Account.PlayerId ? 0 : 1;
                }
            }
            reply.Map = new SectionMap { mfr = regions, SectionWidth = size, SectionHeight = size };
            return None;
        }

        private ServiceHub.Model.MapCell MapCellOf(Cell cell)
        {
            ServiceHub.Model.MapCell mapCell = ServiceHub.Model.MapCell.Create(cell.Type, cell.X, cell.Y, cell.Level, world.Continent.Name);
            mapCell.Lord = cell.Owner == null ? null : LordInfo(cell.Owner);
            mapCell.CityID = mapCell.Lord == null ? 0 : mapCell.Lord.UserID;
            mapCell.LastUpdate = DateTime.UtcNow;
            if (cell.Type == 6 || cell.Type == 7 || cell.Type == 17 || cell.Type == 19)
                mapCell.Resource = new CellResource { Inventory = cell.Stock ?? world.Tables["ResourcePerLevel"] * cell.Level, Production = world.Tables["GatherPerHour"], HarvestCapacity = world.Tables["ResourcePerLevel"] * cell.Level, LastHarvest = DateTime.UtcNow };
            return mapCell;
        }

        private ServiceHub.Model.MapCell MapCellAt(int x, int y)
        {
            Cell cell = world.GetCell(x, y);
            return cell == null ? ServiceHub.Model.MapCell.Create(0, x, y, 1, world.Continent.Name) : MapCellOf(cell);
        }

        private ServiceHub.Model.Army ArmyOf(Army army)
        {
            return new ServiceHub.Model.Army { ArmyID = army.Id.ToString(), Lord = LordInfo(world.Account.PlayerId), State = army.State, Source = MapCellAt(army.FromX, army.FromY), Target = MapCellAt(army.X, army.Y), StartTime = army.Departs, ArrivalTime = army.Arrives, Troops = army.Troops, Hero = army.Hero, Crystal = army.Carried, LastUpdate = DateTime.UtcNow, Name = army.Name };
        }

        /// <summary>
        /// Makes the army of a march from the city (its kind by the command): refused when the city lacks the troops,
        /// its hero is out with another march or its march queue is full (then null); the troops and hero leave the city and the
        /// march's gold is paid.
        /// </summary>
        private Army Depart(int id, BattleRequestPayload march, BattleResponsePayload reply)
        {
            City city = world.City;
            ServiceHub.Model.Troop[] troops = march.lal ?? new ServiceHub.Model.Troop[0];
            if (world.Armies.Count >= world.Tables["MaxMarchQueue"])
            {
                Fail(reply, ServerErrorCode.ERROR_INVALID_TROOP_OPERATION_TARGET);
                return null;
            }
            if (troops.Length == 0 || march.lar != null && world.Armies.Any(army => army.Hero != null) || troops.Any(troop => troop.Amount <= 0 || city.Troops.Where(held => held.Type == troop.Type && held.Level == troop.Level).Sum(held => held.Amount) < troop.Amount))
            {
                Fail(reply, ServerErrorCode.ERROR_INVALID_TROOP_OPERATION_TARGET);
                return null;
            }
            city.Gold -= Math.Min(city.Gold, world.Tables["MarchGold"]);
            foreach (ServiceHub.Model.Troop troop in troops)
                city.Troops.First(held => held.Type == troop.Type && held.Level == troop.Level).Amount -= troop.Amount;
            int kind = id == 502 ? ArmyState.Gathering : id == 506 ? ArmyState.Reinforcing : ArmyState.Marching;
            Army army = new Army { Id = ++lastArmyId, X = city.X, Y = city.Y, FromX = city.X, FromY = city.Y, Departs = DateTime.UtcNow, Kind = kind, State = ArmyState.Marching, Troops = troops, Hero = march.lar, Name = march.ArmyName };
            world.Armies.Add(army);
            return army;
        }

        /// <summary>
        /// A relocation (423) moves the city and its cell to a free cell of the continent for RelocateGems gems.
        /// </summary>
        private int[] Relocate(GammaRecord place, DeltaRecord reply)
        {
            City city = world.City;
            if (place.ContinentCode != world.Continent.Name || place.cen < 0 || place.ceo < 0 || place.cen >= world.Continent.Width || place.ceo >= world.Continent.Height || world.GetCell(place.cen, place.ceo) != null)
                return Fail(reply, ServerErrorCode.ERROR_INVALID_TROOP_OPERATION_TARGET);
            if (city.Gems < world.Tables["RelocateGems"])
                return Fail(reply, ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
            city.Gems -= world.Tables["RelocateGems"];
            Cell home = world.GetCell(city.X, city.Y);
            home.X = city.X = place.cen;
            home.Y = city.Y = place.ceo;
            return new[] { 700 };
        }

        /// <summary>
        /// A recall (514) turns the army home from where it is now.
        /// </summary>
        private int[] Recall(Army army, BattleResponsePayload reply)
        {
            DateTime now = DateTime.UtcNow;
            float done = Math.Clamp((float)((now - army.Departs).TotalSeconds / Math.Max(1d, (army.Arrives - army.Departs).TotalSeconds)), 0f, 1f);
            army.X = (int)Math.Round(army.FromX + (army.X - army.FromX) * done);
            army.Y = (int)Math.Round(army.FromY + (army.Y - army.FromY) * done);
            TurnHome(army, now);
            reply.Army = ArmyOf(army);
            return new[] { 701 };
        }

        /// <summary>
        /// A standing army's combat (504 with the army's id): it fights the troops of the cell where it stands, then turns home.
        /// </summary>
        private int[] Combat(long armyId, BattleResponsePayload reply)
        {
            Army army = world.Armies.Find(each => each.Id == armyId && each.State == ArmyState.Idle);
            if (army == null)
                return Fail(reply, ServerErrorCode.ERROR_INVALID_TROOP_OPERATION_TARGET);
            army.Kind = army.State = ArmyState.Marching;
            army.Arrives = DateTime.UtcNow;
            reply.Army = ArmyOf(army);
            return new[] { 701 };
        }

        /// <summary>
        /// Turns the army home to the city from where it stands.
        /// </summary>
        private void TurnHome(Army army, DateTime now)
        {
            army.State = ArmyState.Returning;
            army.Departs = now;
            army.FromX = world.City.X;
            army.FromY = world.City.Y;
            army.Arrives = now.AddSeconds(MarchSeconds(army.X, army.Y, army.FromX, army.FromY));
        }

        /// <summary>
        /// The seconds a march takes between two cells.
        /// </summary>
        private double MarchSeconds(int x, int y, int toX, int toY)
        {
            return Math.Sqrt(Math.Pow(toX - x, 2) + Math.Pow(toY - y, 2)) * world.Tables["MarchSecondsPerCell"];
        }

        /// <summary>
        /// Moves the marches on: an arrived attack turns home, a gathering takes what its troops carry (one unit a troop,
        /// at most the cell's stock) and turns home, a garrison stays; an army home gives the city its troops and
        /// resources. Returns how many changed.
        /// </summary>
        private int Marches(DateTime now)
        {
            int changed = 0;
            foreach (Army army in world.Armies.Where(each => each.Arrives <= now && each.State != ArmyState.Idle).ToList())
            {
                changed++;
                if (army.State == ArmyState.Returning)
                {
                    foreach (ServiceHub.Model.Troop troop in army.Troops)
                        world.City.Troops.First(held => held.Type == troop.Type && held.Level == troop.Level).Amount += troop.Amount;
                    world.City.Crystal += army.Carried;
                    world.Armies.Remove(army);
                }
                else if (army.Kind == ArmyState.Reinforcing)
                    army.State = ArmyState.Idle;
                else if (army.Kind == ArmyState.Gathering && army.State == ArmyState.Marching && world.GetCell(army.X, army.Y) != null)
                {
                    army.State = ArmyState.Gathering;
                    army.Departs = now;
                    army.Arrives = now.AddSeconds(world.Tables["GatherSeconds"]);
                }
                else
                {
                    Cell cell = world.GetCell(army.X, army.Y);
                    if (army.Kind == ArmyState.Marching && cell != null && cell.Owner != world.Account.PlayerId)
                        Fight(army, cell);
                    if (army.State == ArmyState.Gathering)
                    {
                        cell.Stock = cell.Stock ?? world.Tables["ResourcePerLevel"] * cell.Level;
                        army.Carried = Math.Min(cell.Stock.Value, army.Troops.Sum(troop => troop.Amount));
                        cell.Stock -= army.Carried;
                    }
                    TurnHome(army, now);
                }
            }
            return changed;
        }
    }
}
