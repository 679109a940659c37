/*
 * Shapes for apply fields, which attach a field to an apply field group with a required flag.
 */
namespace IxvoLio.Abp.LowCode.Dtos.ApplyFieldDtos;

public class CreateOrUpdateApplyFieldDto
{
    public Guid ApplyFieldGroupId { get; set; }
    public Guid FieldId { get; set; }
    public bool IsRequired { get; set; }
}

public class ApplyFieldDto : CreateOrUpdateApplyFieldDto
{
    public Guid Id { get; set; }
}

public class ApplyFieldListDto : PagedResultRequestDto
{
    public Guid? ApplyFieldGroupId { get; set; }
}

/// <summary>
/// Flattens an apply field together with its field's Code, Name and FieldType; the FieldType is an
/// IFieldTypeProvider Id.
/// </summary>
public class FieldDetailDto
{
    public Guid Id { get; set; }
    public Guid FieldId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
    public int FieldType { get; set; }
    public bool IsRequired { get; set; }
}
