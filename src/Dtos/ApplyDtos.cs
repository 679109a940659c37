/*
 * Request and response shapes for applies, the root of the apply tree, plus the input of the PDF
 * template download.
 */
using IxvoLio.Abp.LowCode.Dtos.ApplyTableGroupDtos;

namespace IxvoLio.Abp.LowCode.Dtos.ApplyDtos;

public class CreateOrUpdateApplyDto
{
    public string Name { get; set; } = null!;
    public string ProviderKey { get; set; } = null!;
}

public class ApplyDto : CreateOrUpdateApplyDto
{
    public Guid Id { get; set; }
    public List<ApplyTableGroupDto> ApplyTableGroups { get; set; } = [];
}

public class ApplyListDto : PagedResultRequestDto
{
    public string? ProviderKey { get; set; }
}

/// <summary>
/// TableId and Id go straight to IDataModelAppService.GetAsync, so Id is the data row's string id.
/// </summary>
public class DownLoadTemplateDto
{
    public Guid TableId { get; set; }
    public string Id { get; set; } = null!;
    public string? FileName { get; set; }
}
