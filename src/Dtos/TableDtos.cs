/*
 * Shapes for metadata tables, each in one package and identified there by Code; TableDto adds the
 * id and the published flag.
 */
namespace IxvoLio.Abp.LowCode.Dtos.TableDtos;

public class CreateTableDto
{
    public Guid PackageId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
}

public class UpdateTableDto : CreateTableDto;

public class TableDto : CreateTableDto
{
    public Guid Id { get; set; }
    public bool IsPublished { get; set; }
}

public class TableListDto : PagedResultRequestDto
{
    public Guid? PackageId { get; set; }
}
