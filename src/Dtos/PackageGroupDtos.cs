/*
 * Shapes for package groups, which form a tree by ParentId. PackageGroupDto nests its child groups
 * in Children, and Flag is an int kept with each group.
 */
namespace IxvoLio.Abp.LowCode.Dtos.PackageGroupDtos;

public class CreateOrUpdatePackageGroupDto
{
    public Guid? ParentId { get; set; }
    public string Name { get; set; } = null!;
    public int Flag { get; set; }
}

public class PackageGroupDto : CreateOrUpdatePackageGroupDto
{
    public Guid Id { get; set; }
    public List<PackageGroupDto> Children { get; set; } = [];
}

public class PackageGroupListDto : PagedResultRequestDto
{
    public Guid? ParentId { get; set; }
}
