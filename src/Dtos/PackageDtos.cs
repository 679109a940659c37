/*
 * Shapes for packages, identified by NameSpace and optionally placed in a package group;
 * UpdatePackageDto adds nothing to CreatePackageDto.
 */
namespace IxvoLio.Abp.LowCode.Dtos.PackageDtos;

public class CreatePackageDto
{
    public Guid? PackageGroupId { get; set; }
    public string NameSpace { get; set; } = null!;
    public string? Name { get; set; }
}

public class UpdatePackageDto : CreatePackageDto;

public class PackageDto : CreatePackageDto
{
    public Guid Id { get; set; }
}

public class PackageListDto : PagedResultRequestDto
{
    public Guid? PackageGroupId { get; set; }
}
