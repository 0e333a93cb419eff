/*
 * Reduces a fetched Document to its id, its barcode and the handling units of its lines. Lines
 * without a unit are skipped, and only the first unit met for each id is kept.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class DocumentModel
{
    public DocumentModel(Document document)
    {
        Id = document.Id;
        Barcode = document.Barcode;
        HandlingUnits = (document.DocumentLines ?? [])
            .Where(l => l.HandlingUnit != null)
            .Select(l => l.HandlingUnit!)
            .DistinctBy(h => h.Id)
            .ToList();
    }

    public Guid? Id { get; }
    public string Barcode { get; }
    public List<HandlingUnit> HandlingUnits { get; }
}
