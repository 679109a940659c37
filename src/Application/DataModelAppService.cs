/*
 * Runs data operations on the data tables behind table definitions, using Dapper SQL on the
 * context's connection. Every public method first loads a DataTableInfo for the table id, which
 * maps field codes to column spellings, parses values with each column's field type provider and
 * builds the SET and WHERE pieces. The private InsertAsync, UpdateAsync, QueryAsync and CountAsync
 * append those pieces to the statement text and pass the values as parameters. Rows come back as
 * column-keyed dictionaries, optionally converted to StandardDataModelDto per column. The second
 * part moves rows between spreadsheets, read or written with MiniExcel, and the blob container.
 */
using System.Globalization;
using Dapper;
using MiniExcelLibs;
using Volo.Abp.BlobStoring;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;

namespace IxvoLio.Abp.LowCode.Application;

public partial class DataModelAppService(LowCodeDbContext dbContext, IFieldTypeProviderManager fieldTypeProviderManager, IBlobContainer blobContainer)
    : IDataModelAppService, ITransientDependency
{
    public async Task<string> InsertAsync(Guid tableId, Dictionary<string, string?> data)
        => await InsertAsync(await LoadAsync(tableId), data);

    /// <summary>
    /// Loads the table once and inserts the rows one by one, returning their ids in input order.
    /// </summary>
    public async Task<List<string>> InsertManyAsync(Guid tableId, List<Dictionary<string, string?>> list)
    {
        var table = await LoadAsync(tableId);
        var ids = new List<string>();
        foreach (var data in list)
        {
            ids.Add(await InsertAsync(table, data));
        }
        return ids;
    }

    /// <summary>
    /// The count equals the list's length whenever every insert succeeds, since a failing insert
    /// throws instead.
    /// </summary>
    public async Task<int> InsertAllAsync(Guid tableId, List<Dictionary<string, string?>> list)
        => (await InsertManyAsync(tableId, list)).Count;

    public async Task<int> UpdateAsync(Guid tableId, string id, Dictionary<string, string?> data)
        => await UpdateAsync(await LoadAsync(tableId), Equal("Id", id), data);

    public async Task<List<object?>> UpdateManyAsync(Guid tableId, ICollection<Dictionary<string, object?>> list)
    {
        var table = await LoadAsync(tableId);
        var ids = new List<object?>();
        foreach (var row in list)
        {
            // The row must hold a key that resolves to the Id column in any case; First throws
            // otherwise, and an unknown key throws through Column.
            var id = table.Value("Id", row.First(pair => table.Column(pair.Key) == "Id").Value);
            // The Id pair is left out of the SET list, so only the other columns change.
            await UpdateAsync(table, Equal("Id", (string?)id), row.Where(pair => table.Column(pair.Key) != "Id").ToDictionary());
            ids.Add(id);
        }
        return ids;
    }

    public async Task<int> UpdateByFilterAsync(Guid tableId, UpdateManyDto input)
        => await UpdateAsync(await LoadAsync(tableId), input.Filter, input.Data);

    public async Task<int> DeleteAsync(Guid tableId, string id)
        => await DeleteByFilterAsync(tableId, Equal("Id", id));

    public async Task<int> DeleteByParentIdAsync(Guid tableId, string parentId)
        => await DeleteByFilterAsync(tableId, Equal("ParentId", parentId));

    public async Task<int> DeleteByFilterAsync(Guid tableId, FilterDto? filter)
    {
        var table = await LoadAsync(tableId);
        var parameters = new DynamicParameters();
        // A null filter or one with no conditions gives an empty WHERE piece and deletes every row
        // of the table.
        return await table.Connection.ExecuteAsync($"DELETE FROM {table.Name}{table.Where(filter, parameters)}", parameters);
    }

    /// <summary>
    /// Reads the rows filtered on Id and returns the first, or null when none match; a null or
    /// empty fields array selects all columns.
    /// </summary>
    public async Task<IDictionary<string, object?>?> GetAsync(Guid tableId, string id, string[]? fields)
        => (await QueryAsync(await LoadAsync(tableId), Equal("Id", id), fields)).FirstOrDefault();

    public async Task<IEnumerable<IDictionary<string, object?>>> GetListAsync(Guid tableId, FilterDto? filter)
        => await QueryAsync(await LoadAsync(tableId), filter);

    public async Task<long> GetCountAsync(Guid tableId, FilterDto? filter)
        => await CountAsync(await LoadAsync(tableId), filter);

    public async Task<PagedResultDto<IDictionary<string, object?>>> GetPagedListAsync(Guid tableId, FilterDto? filter, int skipCount, int maxResultCount)
    {
        var table = await LoadAsync(tableId);
        // The count uses the same filter without paging, so the total covers every page; e.g. skip
        // 20 and take 10 read rows 21 to 30 of that total.
        return new(await CountAsync(table, filter), await QueryAsync(table, filter, null, (skipCount, maxResultCount)));
    }

    public async Task<IDictionary<string, StandardDataModelDto?>?> GetStandardAsync(Guid tableId, string id, string[]? fields)
    {
        var table = await LoadAsync(tableId);
        return (await QueryAsync(table, Equal("Id", id), fields)).Select(row => Standard(table, row)).FirstOrDefault();
    }

    public async Task<IEnumerable<IDictionary<string, StandardDataModelDto?>>> GetStandardListAsync(Guid tableId, FilterDto? filter)
    {
        var table = await LoadAsync(tableId);
        return (await QueryAsync(table, filter)).Select(row => Standard(table, row)).ToList();
    }

    public async Task<PagedResultDto<IDictionary<string, StandardDataModelDto?>>> GetStandardPagedListAsync(Guid tableId, FilterDto? filter, int skipCount, int maxResultCount)
    {
        var table = await LoadAsync(tableId);
        var rows = await QueryAsync(table, filter, null, (skipCount, maxResultCount));
        return new(await CountAsync(table, filter), rows.Select(row => Standard(table, row)).ToList());
    }

    public Task<string> GetAverageAsync(Guid tableId, string field, FilterDto? filter) => AggregateAsync("AVG", tableId, field, filter);

    public Task<string> GetSumAsync(Guid tableId, string field, FilterDto? filter) => AggregateAsync("SUM", tableId, field, filter);

    public Task<string> GetMaxAsync(Guid tableId, string field, FilterDto? filter) => AggregateAsync("MAX", tableId, field, filter);

    public Task<string> GetMinAsync(Guid tableId, string field, FilterDto? filter) => AggregateAsync("MIN", tableId, field, filter);

    public async Task<bool> VerifyUniqueAsync(VerifyUniqueDto input)
    {
        var table = await LoadAsync(input.TableId);
        // IS compares like = but also matches when both sides are NULL; when an Id is given that
        // row is excluded, so a record being edited does not clash with its own value.
        var sql = $"SELECT COUNT(*) FROM {table.Name} WHERE {DataTableInfo.Quote(table.Column(input.Field))} IS @value AND (@id IS NULL OR \"Id\" <> @id)";
        return await table.Connection.ExecuteScalarAsync<long>(sql, new { value = table.Value(input.Field, input.Value), id = input.Id }) == 0;
    }

    public Task<StandardDataModelDto?> ConvertDataModelAsync(ConvertDataModelDto input)
        => Task.FromResult(fieldTypeProviderManager.Get(input.FieldType).Convert(input.Value));

    public async Task<StandardDataModelDto?> ConvertDataModelAsync(ConvertDataModelByFieldIdDto input)
    {
        // Throws when no field has that id.
        var field = await dbContext.Fields.FindAsync(input.FieldId) ?? throw new EntityNotFoundException(typeof(Field), input.FieldId);
        return fieldTypeProviderManager.Get(field.FieldType).Convert(input.Value);
    }

    private Task<DataTableInfo> LoadAsync(Guid tableId) => DataTableInfo.LoadAsync(dbContext, fieldTypeProviderManager, tableId);

    /// <summary>
    /// Builds a one-condition filter, field = value, whose value DataTableInfo.Where later parses
    /// through the field's type.
    /// </summary>
    internal static FilterDto Equal(string field, string? value)
        => new() { Conditions = [new FilterConditionDto { Field = field, Operator = "=", Value = value }] };

    private static async Task<string> InsertAsync(DataTableInfo table, Dictionary<string, string?> data)
    {
        // Keys become column spellings and values are parsed by each column's type; two keys
        // differing only in case resolve to one column and make ToDictionary throw.
        var row = data.ToDictionary(pair => table.Column(pair.Key), pair => table.Value(pair.Key, pair.Value));
        // A missing Id, or one that parses to null, gets a new GUID string, which is also what the
        // method returns.
        if (row.GetValueOrDefault("Id") == null)
        {
            row["Id"] = Guid.NewGuid().ToString();
        }
        // Column names and @v0, @v1 … placeholders come from the same key order, so each value
        // lands in its column.
        var sql = $"INSERT INTO {table.Name} ({string.Join(", ", row.Keys.Select(DataTableInfo.Quote))}) VALUES ({string.Join(", ", row.Keys.Select((_, i) => $"@v{i}"))})";
        await table.Connection.ExecuteAsync(sql, new DynamicParameters(row.Values.Select((value, i) => KeyValuePair.Create($"v{i}", value)).ToDictionary()));
        return (string)row["Id"]!;
    }

    private static async Task<int> UpdateAsync<T>(DataTableInfo table, FilterDto? filter, IDictionary<string, T> data)
    {
        var parameters = new DynamicParameters();
        // Set is built before Where and uses v-named parameters while Where uses f-named ones, so
        // both share one DynamicParameters without clashing.
        var set = table.Set(data, parameters);
        return await table.Connection.ExecuteAsync($"UPDATE {table.Name} SET {set}{table.Where(filter, parameters)}", parameters);
    }

    private static async Task<List<IDictionary<string, object?>>> QueryAsync(DataTableInfo table, FilterDto? filter, string[]? fields = null, (int Skip, int Take)? page = null)
    {
        var parameters = new DynamicParameters();
        // Each requested field goes through Column, so an unknown name throws before any SQL runs.
        var columns = fields is { Length: > 0 } ? string.Join(", ", fields.Select(f => DataTableInfo.Quote(table.Column(f)))) : "*";
        var sql = $"SELECT {columns} FROM {table.Name}{table.Where(filter, parameters)}";
        if (page != null)
        {
            parameters.AddDynamicParams(new { skip = page.Value.Skip, take = page.Value.Take });
            // Appended after the WHERE and any ORDER BY piece, which is where LIMIT and OFFSET
            // must follow.
            sql += " LIMIT @take OFFSET @skip";
        }
        var rows = await table.Connection.QueryAsync(sql, parameters);
        // Dapper's dynamic rows are cast to dictionaries keyed by column name.
        return rows.Cast<IDictionary<string, object?>>().ToList();
    }

    private static async Task<long> CountAsync(DataTableInfo table, FilterDto? filter)
    {
        var parameters = new DynamicParameters();
        return await table.Connection.ExecuteScalarAsync<long>($"SELECT COUNT(*) FROM {table.Name}{table.Where(filter, parameters)}", parameters);
    }

    private async Task<string> AggregateAsync(string function, Guid tableId, string field, FilterDto? filter)
    {
        var table = await LoadAsync(tableId);
        var parameters = new DynamicParameters();
        var sql = $"SELECT {function}({DataTableInfo.Quote(table.Column(field))}) FROM {table.Name}{table.Where(filter, parameters)}";
        // Invariant culture keeps a decimal point, e.g. an average of 2.5 becomes "2.5"; a null
        // result becomes an empty string.
        return Convert.ToString(await table.Connection.ExecuteScalarAsync(sql, parameters), CultureInfo.InvariantCulture) ?? "";
    }

    private static IDictionary<string, StandardDataModelDto?> Standard(DataTableInfo table, IDictionary<string, object?> row)
        => row.ToDictionary(pair => pair.Key, pair => table.Standard(pair.Key, pair.Value));
}

public partial class DataModelAppService
{
    public async Task ImportAsync(DataModelImportDto input)
    {
        // The upload stream is disposed when the import ends.
        await using var stream = input.File.OpenReadStream();
        await ImportAsync(input.TableId, stream);
    }

    public async Task ImportAsync(DataModelImportByBlobDto input)
    {
        await using var stream = await blobContainer.GetAsync(input.BlobName);
        await ImportAsync(input.TableId, stream);
    }

    public async Task ExportAsync(DataModelExportExportDto input)
    {
        var stream = new MemoryStream();
        // Writes all matching rows to an in-memory sheet, one column per row key.
        await stream.SaveAsAsync(await GetListAsync(input.TableId, input.Filter));
        await SaveAsync(input.BlobName, stream);
    }

    public async Task ExportAsync(DataModelExportByTemplateDto input)
    {
        var rows = await GetListAsync(input.TableId, input.Filter);
        await using var template = await blobContainer.GetAsync(input.TemplateBlobName);
        var stream = new MemoryStream();
        // The template sees the rows under the name rows.
        await stream.SaveAsByTemplateAsync(template, new Dictionary<string, object> { ["rows"] = rows });
        await SaveAsync(input.BlobName, stream);
    }

    // Inserts a row per sheet row; the first row holds the field codes.
    private async Task ImportAsync(Guid tableId, Stream stream)
    {
        // useHeaderRow makes each row a dictionary keyed by the header cells, which InsertAsync
        // resolves as columns; a header that is no column makes the first row's insert throw
        // before any SQL runs.
        var rows = (await stream.QueryAsync(useHeaderRow: true)).Cast<IDictionary<string, object?>>();
        await InsertManyAsync(tableId, rows.Select(row => row.ToDictionary(
            cell => cell.Key, cell => cell.Value == null ? null : Convert.ToString(cell.Value, CultureInfo.InvariantCulture))).ToList());
    }

    private async Task SaveAsync(string blobName, MemoryStream stream)
    {
        // Rewinds the stream just written, otherwise the upload would start at its end; the true
        // argument overwrites an existing blob.
        stream.Position = 0;
        await blobContainer.SaveAsync(blobName, stream, true);
    }
}
