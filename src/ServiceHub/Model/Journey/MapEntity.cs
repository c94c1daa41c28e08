namespace ServiceHub.Model.Journey
{
    /// <summary>
    /// What a map action aims at: a map cell, seen as a city (a cell of type 1) or as another entity.
    /// </summary>
    public sealed class MapEntity
    {
        public enum MapEntityType { Other, City }

        private readonly MapCell cell;

        public MapEntity(MapCell cell)
        {
            this.cell = cell;
        }

        public MapEntityType Type
        {
            get { return cell.Type == 1 ? MapEntityType.City : MapEntityType.Other; }
        }

        public bool HasOwner
        {
            get { return cell.HasOwner; }
        }

        public bool IsUnderAttack
        {
            get { return cell.IsUnderAttack; }
        }

        public global::Continent Continent
        {
            get { return cell.Continent; }
        }

        public int X
        {
            get { return cell.X; }
        }

        public int Y
        {
            get { return cell.Y; }
        }
    }
}
