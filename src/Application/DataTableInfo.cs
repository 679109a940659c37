/*
 * Describes one data table so that statement text is built only from known names. Column names are
 * matched against the table's columns and quoted, and operators and sort directions are checked
 * against fixed lists. Values are parsed by each column's field type provider and passed as
 * parameters. LoadAsync builds it from the table, its package and its fields.
 */
using System.Data.Common;
using Dapper;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace IxvoLio.Abp.LowCode.Application;

// The data table of a table definition: name, columns with their field types, and checked SQL pieces.
public class DataTableInfo(string name, Dictionary<string, IFieldTypeProvider> columns, DbConnection connection)
{
    private static readonly string[] Operators = ["=", "!=", ">", ">=", "<", "<=", "like"];

    public string TableName => name;

    /// <summary>
    /// Quoted form for statement text; TableName keeps the raw name for use as a parameter value.
    /// </summary>
    public string Name { get; } = Quote(name);

    public IReadOnlyDictionary<string, IFieldTypeProvider> Columns => columns;

    public DbConnection Connection => connection;

    public static async Task<DataTableInfo> LoadAsync(LowCodeDbContext dbContext, IFieldTypeProviderManager fieldTypes, Guid tableId)
    {
        var table = await dbContext.Tables.FindAsync(tableId) ?? throw new EntityNotFoundException(typeof(Table), tableId);
        var nameSpace = await dbContext.Packages.Where(p => p.Id == table.PackageId).Select(p => p.NameSpace).FirstOrDefaultAsync();
        // Id and ParentId are always columns; a field whose code is exactly Id or ParentId
        // replaces their provider.
        var columns = new Dictionary<string, IFieldTypeProvider> { ["Id"] = fieldTypes.Get(1), ["ParentId"] = fieldTypes.Get(1) };
        foreach (var field in await dbContext.Fields.Where(f => f.TableId == tableId).ToListAsync())
        {
            columns[field.Code] = fieldTypes.Get(field.FieldType);
        }
        // The name joins the package namespace and table code with an underscore, e.g. namespace
        // crm and code order give crm_order.
        return new DataTableInfo($"{nameSpace}_{table.Code}", columns, dbContext.Database.GetDbConnection());
    }

    /// <summary>
    /// Doubles embedded quotes, e.g. a"b becomes "a""b".
    /// </summary>
    public static string Quote(string identifier) => $"\"{identifier.Replace("\"", "\"\"")}\"";

    // The column's own spelling; only Id, ParentId and the table's field codes are allowed.
    public string Column(string field)
        => columns.Keys.FirstOrDefault(c => c.Equals(field, StringComparison.OrdinalIgnoreCase))
           ?? throw new UserFriendlyException($"数据表中没有字段“{field}”");

    /// <summary>
    /// An unknown field throws through Column before any parsing.
    /// </summary>
    public object? Value(string field, object? value) => columns[Column(field)].Parse(value);

    public string Set<T>(IDictionary<string, T> data, DynamicParameters parameters)
        => string.Join(", ", data.Select((pair, i) =>
        {
            parameters.Add($"v{i}", Value(pair.Key, pair.Value));
            return $"{Quote(Column(pair.Key))} = @v{i}";
        }));

    public string Where(FilterDto? filter, DynamicParameters parameters)
    {
        // Each condition becomes column, operator and @fN; e.g. Name = x and Age > 3 give WHERE
        // "Name" = @f0 AND "Age" > @f1.
        var conditions = (filter?.Conditions ?? []).Select((condition, i) =>
        {
            if (!Operators.Contains(condition.Operator))
            {
                throw new UserFriendlyException($"不支持的运算符“{condition.Operator}”");
            }
            // A like value is passed unparsed, so a pattern such as %abc% reaches the database as
            // written.
            parameters.Add($"f{i}", condition.Operator == "like" ? condition.Value : Value(condition.Field, condition.Value));
            return $"{Quote(Column(condition.Field))} {condition.Operator} @f{i}";
        }).ToList();
        // The piece starts with a space so it can follow the table name directly; no conditions
        // give an empty string.
        var sql = conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
        if (string.IsNullOrWhiteSpace(filter?.Sorting))
        {
            return sql;
        }
        // Sorting is a column optionally followed by asc or desc in any case, e.g. "name DESC"
        // gives ORDER BY "Name" desc; no direction means asc.
        var sorting = filter.Sorting.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var direction = sorting.Length > 1 ? sorting[1].ToLowerInvariant() : "asc";
        if (sorting.Length > 2 || direction is not ("asc" or "desc"))
        {
            throw new UserFriendlyException($"无效的排序“{filter.Sorting}”");
        }
        return $"{sql} ORDER BY {Quote(Column(sorting[0]))} {direction}";
    }

    /// <summary>
    /// A column with no provider, such as one not among the loaded fields, falls back to the Id
    /// column's provider.
    /// </summary>
    public StandardDataModelDto? Standard(string column, object? value)
        => (columns.GetValueOrDefault(column) ?? columns["Id"]).Convert(value);
}
