/*
 * Declares a request type derived from BaseRequest that holds thirty-three public fields, each
 * tagged with a Column attribute whose names run A through Z and then AA through AG in declaration
 * order.
 */
using Mineria.Network;
using Mineria.Data;
/// <summary>
/// A client to request data from the server.
/// </summary>
public sealed class BulkDataRequest : BaseRequest {
    /// <summary>
    /// DataPartA is the only field that is not a string. As a long it defaults to 0 rather than
    /// null when it is never set.
    /// </summary>
    [Column("A")]
    public long DataPartA;
    [Column("B")]
    public string DataPartB;
    [Column("C")]
    public string DataPartC;
    [Column("D")]
    public string DataPartD;
    [Column("E")]
    public string DataPartE;
    [Column("F")]
    public string DataPartF;
    [Column("G")]
    public string DataPartG;
    [Column("H")]
    public string DataPartH;
    [Column("I")]
    public string DataPartI;
    [Column("J")]
    public string DataPartJ;
    [Column("K")]
    public string DataPartK;
    [Column("L")]
    public string DataPartL;
    [Column("M")]
    public string DataPartM;
    [Column("N")]
    public string DataPartN;
    [Column("O")]
    public string DataPartO;
    [Column("P")]
    public string DataPartP;
    [Column("Q")]
    public string DataPartQ;
    [Column("R")]
    public string DataPartR;
    [Column("S")]
    public string DataPartS;
    [Column("T")]
    public string DataPartT;
    [Column("U")]
    public string DataPartU;
    [Column("V")]
    public string DataPartV;
    [Column("W")]
    public string DataPartW;
    [Column("X")]
    public string DataPartX;
    [Column("Y")]
    public string DataPartY;
    [Column("Z")]
    public string DataPartZ;
    /// <summary>
    /// After Z the column names go on with two letters, AA through AG, for the last seven fields.
    /// </summary>
    [Column("AA")]
    public string DataPartAA;
    [Column("AB")]
    public string DataPartAB;
    [Column("AC")]
    public string DataPartAC;
    [Column("AD")]
    public string DataPartAD;
    [Column("AE")]
    public string DataPartAE;
    [Column("AF")]
    public string DataPartAF;
    [Column("AG")]
    public string DataPartAG;
}
