using System;

/// <summary>
/// A research timer as a countdown sees it: the time a speed-up takes off now, and finishing it.
/// </summary>
public interface ResearchTimeProperty
{
    long GetResearchRemaining(DateTime now);

    void FinishResearch(DateTime now);
}
