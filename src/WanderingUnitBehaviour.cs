using System;
using Mineria.Data;


public sealed class WanderingUnitBehaviour : MobileUnit
{
    private Building m_home;
    private float m_waitSeconds;

    public WanderingUnitBehaviour(SlotInfo slot, int id, Building home)
    : base(slot, id)
    {
        Point spawnPoint = home.FindSpawnPoint();
        lastPoint.X = (Fix64)spawnPoint.X;
        lastPoint.Y = (Fix64)spawnPoint.Y;
        m_home = home;
        m_waitSeconds = 0f;
    }

    /// <summary>
    /// Idle: once m_waitSeconds has passed since idleSince, the unit walks to a random entry of city.Buildings
    /// and waits 3 to 5 seconds. After a wait longer than zero it may instead head home, and then
    /// returns false from every later idle tick. Walk: NextWaypoint() runs once the arrival time is reached.
    /// </summary>
    public override bool UpdateState()
    {
        switch (Action)
        {
            case UnitAction.Idle:
                if (m_waitSeconds < 0f)
                {
                    return false;
                }

                if ((DateTime.UtcNow - idleSince).TotalSeconds >= m_waitSeconds)
                {
                    // Range(0, 5) yields 0 to 4, so going home has a 1-in-5 chance. It never
                    // happens on the first move, because the wait starts at 0.
                    if (UnityEngine.Random.Range(0, 5) == 0 && m_waitSeconds > 0f)
                    {
                        WalkTo(m_home);
                        m_waitSeconds = -1f;
                    }
                    else
                    {
                        WalkTo(city.Buildings[UnityEngine.Random.Range(0, city.Buildings.Count)]);
                        m_waitSeconds = UnityEngine.Random.Range(3f, 5f);
                    }
                }

                break;

            case UnitAction.Walk:
                if (ArrivalTime <= ServerClock.GetSecondsSinceStart())
                {
                    NextWaypoint();
                }

                break;
        }

        return true;
    }
}
