/*
 * Include paths that DocumentPrintingService requests: lines with their products and handling
 * units.
 */
namespace Shared.Common.Util;

public static class DocumentUtil
{
    public static readonly string[] DocumentIncludes = ["DocumentLines", "DocumentLines.Product", "DocumentLines.HandlingUnit"];
}
