/// <summary>
/// The tutorial's progress: Start starts it for a tutorial player, Finish sets the step it stands at (0 once a
/// real account exists).
/// </summary>
public static class TutorialProgress
{
    public static bool Running;
    public static int Step;

    public static void Start()
    {
        Running = true;
        Step = 0;
    }

    public static void Finish(int step)
    {
        Running = false;
        Step = step;
    }
}
