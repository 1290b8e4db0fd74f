using System.ComponentModel;

/// <summary>
///   The licence of the control as the ServiceLicenseProvider hands it out (GetLicense, CreateLicense,
///   ResolveLicense); the control keeps it in <c>debugOverlay</c> and paints the trial text while
///   <c>IsTrial() &amp;&amp; !IsActivated &amp;&amp; GetEdition() != 512</c>. FormAbout shows it.
/// </summary>
internal sealed class AboutInfo : License
{
    private readonly string licenseKey;

    private readonly uint edition;

    private readonly bool trial;

    private readonly bool activated;

    /// <summary>
    /// Values are stored as given, with no checks. A null key is valid, and it is what CreateTrial
    /// passes.
    /// </summary>
    internal AboutInfo(string licenseKey, uint edition, bool trial, bool activated)
    {
        this.licenseKey = licenseKey;
        this.edition = edition;
        this.trial = trial;
        this.activated = activated;
    }

    /// <summary>The licence of an unregistered copy: a trial without key, not activated.</summary>
    internal static AboutInfo CreateTrial()
    {
        // Edition 0 is not the 512 that the paint condition excludes, so a fresh trial shows the
        // trial text.
        return new AboutInfo(null, 0u, true, false);
    }

    public override string LicenseKey
    {
        get
        {
            return licenseKey;
        }
    }

    public bool IsActivated
    {
        get
        {
            return activated;
        }
    }

    public bool IsTrial()
    {
        return trial;
    }

    public uint GetEdition()
    {
        return edition;
    }

    public override void Dispose()
    {
    }
}
