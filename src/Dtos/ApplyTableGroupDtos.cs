/*
 * Shapes for named apply table groups under one apply. The full DTO nests its apply tables, and
 * the list filter narrows by ApplyId when it is set.
 */
using IxvoLio.Abp.LowCode.Dtos.ApplyTableDtos;

namespace IxvoLio.Abp.LowCode.Dtos.ApplyTableGroupDtos;

public class CreateOrUpdateApplyTableGroupDto
{
    public Guid ApplyId { get; set; }
    public string Name { get; set; } = null!;
}

public class ApplyTableGroupDto : CreateOrUpdateApplyTableGroupDto
{
    public Guid Id { get; set; }
    public List<ApplyTableDto> ApplyTables { get; set; } = [];
}

public class ApplyTableGroupListDto : PagedResultRequestDto
{
    public Guid? ApplyId { get; set; }
}
