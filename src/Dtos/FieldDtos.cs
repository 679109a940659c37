/*
 * Shapes for the fields of a metadata table. FieldType holds an IFieldTypeProvider Id, and the
 * update DTO adds nothing to the create DTO.
 */
namespace IxvoLio.Abp.LowCode.Dtos.FieldDtos;

public class CreateFieldDto
{
    public Guid TableId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
    public int FieldType { get; set; }
}

public class UpdateFieldDto : CreateFieldDto;

public class FieldDto : CreateFieldDto
{
    public Guid Id { get; set; }
}

public class FieldListDto : PagedResultRequestDto
{
    public Guid? TableId { get; set; }
}
