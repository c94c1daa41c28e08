/*
 * Links research timing to one building. It reads the player's technology currently in research,
 * reports its help speedup, and finishes it with gems through the building.
 */
using System;

public sealed class ResearchTimeBinding : ResearchTimeProperty
{
    public ResearchTimeBinding(Building building)
    {
        _building = building;
    }

    #region Attributes

    Building _building;

    #endregion

    #region Public methods

    public long GetResearchRemaining(DateTime now)
    {
        // This stays 0 when nothing is being researched.
        long remaining = 0L;
        BuildingState research = PlayerState.Current.TechnologyInResearch;
        if (research != null)
            remaining = research.GetHelpSpeedup(now);

        return remaining;
    }

    public void FinishResearch(DateTime now)
    {
        BuildingState research = PlayerState.Current.TechnologyInResearch;
        // Does nothing when no research is running.
        if (research != null)
            _building.FinishTechnologyWithGems(PlayerState.Current, research.TypeId, now);
    }

    #endregion
}
