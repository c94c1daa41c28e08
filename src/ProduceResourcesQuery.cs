/// <summary>
/// Collects what a building produced in the field.
/// </summary>
public sealed class ProduceResourcesQuery : CommandBase<GammaRecord, DeltaRecord>
{
    public ProduceResourcesQuery() : base(422, "ProduceResourcesQuery")
    {
    }
}
