/*
 * Inputs and outputs of IDataModelAppService: filters with conditions and sorting, the standard
 * value wrapper, uniqueness checks, value conversion, bulk updates, and import and export through
 * an uploaded file or a named blob.
 */
using Microsoft.AspNetCore.Http;

namespace IxvoLio.Abp.LowCode;

public class FilterDto
{
    public List<FilterConditionDto> Conditions { get; set; } = [];
    public string? Sorting { get; set; }
}

public class FilterConditionDto
{
    /// <summary>
    /// Field, Operator and Value are all free strings, so no set of operators is fixed by this
    /// type.
    /// </summary>
    public string Field { get; set; } = null!;
    public string Operator { get; set; } = null!;
    public string? Value { get; set; }
}

/// <summary>
/// FieldTypeProvider.Convert fills this: FieldType is the provider Id, Value the parsed value and
/// Text its display form. For example, number input "2.50" gives Value 2.5 as a double and Text
/// "2.5".
/// </summary>
public class StandardDataModelDto
{
    public int FieldType { get; set; }
    public object? Value { get; set; }
    public string? Text { get; set; }
}

public class VerifyUniqueDto
{
    public Guid TableId { get; set; }
    public string Field { get; set; } = null!;
    public string? Value { get; set; }
    public string? Id { get; set; }
}

public class ConvertDataModelDto
{
    public int FieldType { get; set; }
    public string? Value { get; set; }
}

public class ConvertDataModelByFieldIdDto
{
    public Guid FieldId { get; set; }
    public string? Value { get; set; }
}

public class UpdateManyDto
{
    public FilterDto? Filter { get; set; }
    public Dictionary<string, string?> Data { get; set; } = [];
}

public class DataModelImportDto
{
    public Guid TableId { get; set; }
    public IFormFile File { get; set; } = null!;
}

public class DataModelImportByBlobDto
{
    public Guid TableId { get; set; }
    public string BlobName { get; set; } = null!;
}

public class DataModelExportExportDto
{
    public Guid TableId { get; set; }
    public FilterDto? Filter { get; set; }
    public string BlobName { get; set; } = null!;
}

public class DataModelExportByTemplateDto : DataModelExportExportDto
{
    public string TemplateBlobName { get; set; } = null!;
}
