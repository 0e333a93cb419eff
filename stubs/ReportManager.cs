// Stand-in for the report engine and its printer, which do not exist here: each print job is
// appended as text to <folder>/<printer>.txt instead of being rendered and printed.
using System.Collections;
using System.Text.Json;
using Reporting.Interfaces;
using Shared.Common.Entities;

namespace Stubs;

public class ReportManager : IReportManager
{
    private readonly string _folder;

    public ReportManager(string folder)
    {
        _folder = folder;
    }

    /// <summary>
    /// Writes a line "&lt;report id&gt; x&lt;copies&gt;", then for each data source a line
    /// "[&lt;key&gt;]" and one JSON line an item.
    /// </summary>
    public async Task Print(ReportFile reportFile, string printer, int numCopies, Dictionary<string, IEnumerable> data)
    {
        var lines = new List<string> { $"{reportFile.Id} x{numCopies}" };
        foreach (var (key, items) in data)
        {
            lines.Add($"[{key}]");
            foreach (var item in items)
                lines.Add(JsonSerializer.Serialize(item));
        }

        Directory.CreateDirectory(_folder);
        await File.AppendAllLinesAsync(Path.Combine(_folder, printer + ".txt"), lines);
    }
}
