/*
 * Shapes for apply tables, which place a metadata table in an apply table group and nest field
 * groups below it.
 */
using IxvoLio.Abp.LowCode.Dtos.ApplyFieldDtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyFieldGroupDtos;

namespace IxvoLio.Abp.LowCode.Dtos.ApplyTableDtos;

public class CreateOrUpdateApplyTableDto
{
    public Guid ApplyTableGroupId { get; set; }
    public Guid TableId { get; set; }
}

public class ApplyTableDto : CreateOrUpdateApplyTableDto
{
    public Guid Id { get; set; }
    public List<ApplyFieldGroupDto> ApplyFieldGroups { get; set; } = [];
}

public class ApplyTableListDto : PagedResultRequestDto
{
    public Guid? ApplyTableGroupId { get; set; }
}

/// <summary>
/// A flattened view that pairs an apply table's id with its table's Code, Name and field details.
/// </summary>
public class TableDetailDto
{
    public Guid Id { get; set; }
    public Guid TableId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
    public List<FieldDetailDto> Fields { get; set; } = [];
}

/// <summary>
/// Input of CheckDataAsync: the apply table to check against and the submitted values as text,
/// keyed by string.
/// </summary>
public class CheckDataDto
{
    public Guid ApplyTableId { get; set; }
    public Dictionary<string, string?> Data { get; set; } = [];
}
