/*
 * Builds downloadable files from the metadata tables and one stored data row. The table and field
 * lists are queried through the EF Core context and written as Excel workbooks by the Xlsx helper.
 * The PDF template loads the row through IDataModelAppService and formats each value with the
 * provider that the field's FieldType selects.
 */
using IxvoLio.Abp.LowCode.Dtos.ApplyDtos;
using MiniExcelLibs;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Volo.Abp.DependencyInjection;

namespace IxvoLio.Abp.LowCode.Application;

public class OfficeAppService(LowCodeDbContext dbContext, IFieldTypeProviderManager fieldTypeProviderManager, IDataModelAppService dataModelAppService)
    : IOfficeAppService, ITransientDependency
{
    /// <summary>
    /// The comparison is lifted to nullable, so a null packageId matches no table and the export
    /// yields null.
    /// </summary>
    public async Task<byte[]?> ExportTableAsync(Guid? packageId)
        => Xlsx(await dbContext.Tables.Where(t => t.PackageId == packageId).Select(t => new { t.Code, t.Name }).ToListAsync());

    /// <summary>
    /// Fields are loaded before projecting because the type name comes from the in-memory provider
    /// manager, which SQL cannot call; an unknown FieldType throws there.
    /// </summary>
    public async Task<byte[]?> ExportFieldAsync(Guid? tableId)
        => Xlsx((await dbContext.Fields.Where(f => f.TableId == tableId).ToListAsync())
            .Select(f => new { f.Code, f.Name, FieldType = fieldTypeProviderManager.Get(f.FieldType).Name }).ToList());

    // A PDF of the table's name and a line per field with the row's value.
    public async Task<byte[]?> DownLoadTemplateAsync(DownLoadTemplateDto downLoadTemplateDto)
    {
        var row = await dataModelAppService.GetAsync(downLoadTemplateDto.TableId, downLoadTemplateDto.Id, null);
        if (row == null)
        {
            return null;
        }
        var table = (await dbContext.Tables.FindAsync(downLoadTemplateDto.TableId))!;
        using var document = new PdfDocument();
        var page = document.AddPage();
        using (var graphics = XGraphics.FromPdfPage(page))
        {
            graphics.DrawString(table.Name ?? table.Code, new XFont("DejaVu Sans", 16), XBrushes.Black, 40, 50);
            // The y += 24 runs before each draw, so the first field line sits at 74 and the second
            // at 98, below the title at 50.
            var y = 50;
            foreach (var field in await dbContext.Fields.Where(f => f.TableId == table.Id).ToListAsync())
            {
                // A code missing from the row gives null, which Convert passes through, so that
                // line ends right after the colon.
                var value = fieldTypeProviderManager.Get(field.FieldType).Convert(row.TryGetValue(field.Code, out var stored) ? stored : null);
                graphics.DrawString($"{field.Name ?? field.Code}: {value?.Text}", new XFont("DejaVu Sans", 12), XBrushes.Black, 40, y += 24);
            }
        }
        var stream = new MemoryStream();
        document.Save(stream);
        return stream.ToArray();
    }

    private static byte[]? Xlsx<T>(List<T> rows)
    {
        // An empty result gives null rather than an empty workbook.
        if (rows.Count == 0)
        {
            return null;
        }
        var stream = new MemoryStream();
        stream.SaveAs(rows);
        return stream.ToArray();
    }
}
