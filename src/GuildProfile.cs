using UnityEngine;

/// <summary>
/// The profile page of a guild's dialog: the guild, its points ("Points") with those donated while the donation
/// dialog is open, and the donation dialog's title mirrored on the page ("DonationText").
/// </summary>
public sealed class GuildProfile
{
    private readonly ContinentData guild;
    private readonly GameObject page;
    private long pendingDonation;

    public GuildProfile(ContinentData guild, GameObject page)
    {
        this.guild = guild;
        this.page = page;
        ShowPoints();
    }

    public ContinentData GetContinentData()
    {
        return guild;
    }

    public long GetPendingDonation()
    {
        return pendingDonation;
    }

    public void SetPendingDonation(long points)
    {
        pendingDonation = points;
        ShowPoints();
    }

    private void ShowPoints()
    {
        if (guild.Researches.Length > 0)
            page.GetChild<UILabel>("Points").text = (guild.GetResearch(0).Points + pendingDonation).ToString();
    }

    public void SetDonationText(string text)
    {
        page.GetChild<UILabel>("DonationText").text = text ?? "";
    }
}
