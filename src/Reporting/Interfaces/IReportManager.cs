/*
 * Print engine that the caller registers; data maps source names to item sequences.
 */
using Shared.Common.Entities;

namespace Reporting.Interfaces;

public interface IReportManager
{
    Task Print(ReportFile reportFile, string printer, int numCopies, Dictionary<string, System.Collections.IEnumerable> data);
}
