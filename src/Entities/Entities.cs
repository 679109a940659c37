/*
 * EF Core entity classes of the low-code metadata, each with a Guid Id through IEntity. Packages
 * sit in package groups, tables in packages and fields in tables, each link held as a plain id.
 * The apply classes form a five-level tree of apply, table group, table, field group and field.
 * They are linked both by child lists and by parent-id properties, which EF Core's naming
 * convention takes as the foreign keys of those lists.
 */
namespace IxvoLio.Abp.LowCode.Entities;

public interface IEntity
{
    Guid Id { get; set; }
}

public class PackageGroup : IEntity
{
    public Guid Id { get; set; }
    public Guid? ParentId { get; set; }
    public string Name { get; set; } = null!;
    public int Flag { get; set; }
}

public class Package : IEntity
{
    public Guid Id { get; set; }
    public Guid? PackageGroupId { get; set; }
    public string NameSpace { get; set; } = null!;
    public string? Name { get; set; }
}

public class Table : IEntity
{
    public Guid Id { get; set; }
    public Guid PackageId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
    public bool IsPublished { get; set; }
}

public class Field : IEntity
{
    public Guid Id { get; set; }
    public Guid TableId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
    /// <summary>
    /// Holds the Id of an IFieldTypeProvider; a number no provider has makes the provider lookup
    /// throw.
    /// </summary>
    public int FieldType { get; set; }
}

public class Group : IEntity
{
    public Guid Id { get; set; }
    public Guid? ParentId { get; set; }
    public string Code { get; set; } = null!;
    public string? Name { get; set; }
}

public class TableGroup : IEntity
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
}

public class Design : IEntity
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public Guid? TableId { get; set; }
    public string? Content { get; set; }
    public bool IsPublished { get; set; }
}

public class Apply : IEntity
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public string ProviderKey { get; set; } = null!;
    public List<ApplyTableGroup> ApplyTableGroups { get; set; } = [];
}

public class ApplyTableGroup : IEntity
{
    public Guid Id { get; set; }
    public Guid ApplyId { get; set; }
    public string Name { get; set; } = null!;
    public List<ApplyTable> ApplyTables { get; set; } = [];
}

public class ApplyTable : IEntity
{
    public Guid Id { get; set; }
    public Guid ApplyTableGroupId { get; set; }
    /// <summary>
    /// TableId here and FieldId below have no navigation property, so the table or field has to be
    /// loaded separately.
    /// </summary>
    public Guid TableId { get; set; }
    public List<ApplyFieldGroup> ApplyFieldGroups { get; set; } = [];
}

public class ApplyFieldGroup : IEntity
{
    public Guid Id { get; set; }
    public Guid ApplyTableId { get; set; }
    public string Name { get; set; } = null!;
    public List<ApplyField> ApplyFields { get; set; } = [];
}

public class ApplyField : IEntity
{
    public Guid Id { get; set; }
    public Guid ApplyFieldGroupId { get; set; }
    public Guid FieldId { get; set; }
    public bool IsRequired { get; set; }
}
