/*
 * Shapes for designs, which are optionally tied to a table and hold free Content text; DesignDto
 * adds the published flag.
 */
namespace IxvoLio.Abp.LowCode.Dtos.DesignDtos;

public class CreateDesignDto
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = null!;
    public Guid? TableId { get; set; }
    public string? Content { get; set; }
}

public class DesignDto : CreateDesignDto
{
    public bool IsPublished { get; set; }
}

public class DesignListDto : PagedResultRequestDto
{
    public Guid? TableId { get; set; }
}
