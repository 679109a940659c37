/*
 * Shapes for named apply field groups under one apply table. The full DTO nests its apply fields,
 * and the list filter narrows by ApplyTableId when it is set.
 */
using IxvoLio.Abp.LowCode.Dtos.ApplyFieldDtos;

namespace IxvoLio.Abp.LowCode.Dtos.ApplyFieldGroupDtos;

public class CreateOrUpdateApplyFieldGroupDto
{
    public Guid ApplyTableId { get; set; }
    public string Name { get; set; } = null!;
}

public class ApplyFieldGroupDto : CreateOrUpdateApplyFieldGroupDto
{
    public Guid Id { get; set; }
    public List<ApplyFieldDto> ApplyFields { get; set; } = [];
}

public class ApplyFieldGroupListDto : PagedResultRequestDto
{
    public Guid? ApplyTableId { get; set; }
}
