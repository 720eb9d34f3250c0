/*
 * Provider choices implicitly numbered from 0 (MSOracle) to 9 (MySql); declaration order fixes
 * each value.
 */
namespace OpenApi.Data
{
    public enum LYProviderName
    {
        MSOracle,
        Oracle,
        SqlServer,
        Sybase,
        Sybase15,
        Excel,
        Excel2007,
        Access,
        Access2007,
        MySql,
    } 
}
