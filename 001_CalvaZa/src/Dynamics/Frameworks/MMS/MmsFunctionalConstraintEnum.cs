namespace Dynamics.Frameworks.MMS
{
    /// <summary>
    /// Functional constraints of IEC 61850 data attributes; ALL asks for every one of them.
    /// </summary>
    public enum MmsFunctionalConstraintEnum
    {
        ST, MX, SP, SV, CF, DC, SG, SE, SR, OR, BL, EX, CO, BR, RP, LG, GO, MS, US, ALL
    }
}
