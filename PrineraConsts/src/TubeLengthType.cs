/*
 * Codes run 0 to 5, not in name order; Unknown is int.MaxValue.
 */
namespace PrineraConsts;

public enum TubeLengthType
{ 
    L750 = 0,
    L1000 = 1,
    L2000 = 2,
    L1500 = 3,
    L3000 = 4,
    L2500 = 5,
    Unknown = int.MaxValue
}
