using Mineria.GUI;

public sealed class RewardInfo
{
     [Column("A")]
     public int Amount;
     /// <summary>
     /// Expiry is a long, so keep it 64-bit when copying or comparing.
     /// </summary>
     [Column("B")]
     public long Expiry;
     [Column("D")]
     public RewardKind Kind;
     [Column("H")]
     public string Code;
     [Column("J")]
     public Mineria.GUI.LocalizedStringPhrase TitlePhrase;
     [Column("K")]
     public Mineria.GUI.LocalizedStringPhrase DescriptionPhrase;

     public RewardInfo() { }
}
