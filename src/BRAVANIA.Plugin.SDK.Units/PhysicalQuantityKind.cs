/*
 * Lists the kinds of physical quantity: pressure, temperature and length.
 */
namespace BRAVANIA.Plugin.SDK.Units;

/// <summary>物理量种类。</summary>
public enum PhysicalQuantityKind
{
    Pressure,
    Temperature,
    Length
}
