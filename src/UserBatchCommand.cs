using System;

/// <summary>
/// The batch of a city's building actions: each goes with its action code and its BattleReport
/// (city, building and the action's figures).
/// </summary>
public sealed class UserBatchCommand : BatchRequest
{
    public UserBatchCommand() : base(200, "/" + "api" + "/" + "city" + "/" + "batch")
    {
    }

    public static void Execute(int code, BattleReport action, DateTime time)
    {
        RequestBatcher.GetInstance().Enqueue(code, action, typeof(UserBatchCommand), time);
    }
}
