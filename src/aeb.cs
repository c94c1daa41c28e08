/// <summary>
/// The tutorial's progress: oxu starts it for a tutorial player, hee sets the step it stands at (0 once a
/// real account exists).
/// </summary>
public static class aeb
{
    public static bool Running;
    public static int Step;

    public static void oxu()
    {
        Running = true;
        Step = 0;
    }

    public static void hee(int step)
    {
        Running = false;
        Step = step;
    }
}
