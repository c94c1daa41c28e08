/*
 * Response payload whose fields are tagged with single-letter columns A to K. It carries
 * continent, player, guild, report and region data, plus an accepted flag, a message, the server
 * time and a final flag.
 */
using System;
using Mineria.Network;
using ServiceHub.Model;

public sealed class BetaRecord : BaseResponse
{
    [Column("A")]
    public ContinentData PrimaryTarget;
    [Column("B")]
    public ContinentData[] Targets;
    [Column("C")]
    public PlayerState Player;
    [Column("D")]
    public PlayerState[] Players;
    [Column("E")]
    public GuildInfo Guild;
    [Column("F")]
    public ReportData Report;
    [Column("G")]
    public OutputStreamAdapter Region;
    [Column("H")]
    public bool Accepted;
    [Column("I")]
    public string Message;
    [Column("J")]
    public DateTime ServerTime;
    [Column("K")]
    public bool IsFinal;
}
