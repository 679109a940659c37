/*
 * Shapes for named table groups; the list input only pages.
 */
namespace IxvoLio.Abp.LowCode.Dtos.TableGroupDtos;

public class CreateOrUpdateTableGroupDto
{
    public string Name { get; set; } = null!;
}

public class TableGroupDto : CreateOrUpdateTableGroupDto
{
    public Guid Id { get; set; }
}

public class TableGroupListDto : PagedResultRequestDto;
