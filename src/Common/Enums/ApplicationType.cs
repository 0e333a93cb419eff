/*
 * Kind of client app; the example and tests both register PrintServer.
 */
namespace Shared.Common.Enums;

public enum ApplicationType
{
    Fixed,
    EggHouse,
    PrintServer,
}
