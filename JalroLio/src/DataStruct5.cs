/*
 * Plain holder for an integer, a chart identifier and a chart byte.
 */
using PrineraConsts;

namespace JalroLio;

class DataStruct5 : IDataStruct
{
    internal int Special;
    internal ChartId TypeChartId;
    internal byte IdChart;
}
