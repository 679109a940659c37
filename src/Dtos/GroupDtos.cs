/*
 * Shapes for groups, which form a tree through the nullable ParentId; the list filter narrows by
 * parent.
 */
namespace IxvoLio.Abp.LowCode.Dtos.GroupDtos;

public class CreateGroupDto
{
    public Guid? ParentId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
}

public class UpdateGroupDto : CreateGroupDto;

public class GroupDto : CreateGroupDto
{
    public Guid Id { get; set; }
}

public class GroupListDto : PagedResultRequestDto
{
    public Guid? ParentId { get; set; }
}
