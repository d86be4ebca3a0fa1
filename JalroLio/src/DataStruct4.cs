/*
 * Plain holder for three float readings: density, temperature and pressure.
 */
using PrineraConsts;

namespace JalroLio;

class DataStruct4 : IDataStruct
{
    internal float Density;
    internal float Temperature;
    internal float Pressure;
}
