using SolneTec.BusinessLayer.Entities;

namespace Ixmemex.GUI.Forms
{
    /// <summary>
    /// Represents the method that handles an applied abbreviation
    /// </summary>
    public delegate void AbbreviationAppliedEventHandler(object sender, IAbbreviation abbreviation);
}
