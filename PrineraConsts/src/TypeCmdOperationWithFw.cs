/*
 * Firmware command codes: beta adds 1 and alfa adds 20 to the release codes, giving 2/6, 3/7 and
 * 22/26.
 */
namespace PrineraConsts;

public enum TypeCmdOperationWithFw : byte
{
    // Release type
    InfoReleaseFw      = 2, 
    PieceReleaseFw     = 6,

    // Beta type
    InfoBetaFw         = InfoReleaseFw + 1 ,
    PieceBetaFw        = PieceReleaseFw + 1,

    // Alfa type
    InfoAlfaFw         = 20 + InfoReleaseFw ,
    PieceAlfaFw        = 20 + PieceReleaseFw,
}
