/*
 * Converts raw field values into typed values and display text. The base class turns any input,
 * whether a JsonElement from a request body or a plain object, into invariant text and hands it to
 * the subclass's Parse. A rejection becomes a UserFriendlyException. The manager collects the
 * injected providers and resolves them by Id.
 */
using System.Globalization;
using System.Text.Json;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace IxvoLio.Abp.LowCode.FieldTypes;

public abstract class FieldTypeProvider(int id, string name, string columnType) : IFieldTypeProvider, ITransientDependency
{
    public int Id => id;
    public string Name => name;
    public string ColumnType => columnType;

    // Turns a value sent as text or JSON, or read from a data table, into the value the column keeps.
    public object? Parse(object? value)
    {
        // JSON null becomes null, a JSON string its unquoted text, and any other kind its raw
        // text, so the number 12.5 gives "12.5" and true gives "true".
        var text = value is JsonElement json
            ? json.ValueKind switch { JsonValueKind.Null => null, JsonValueKind.String => json.GetString(), _ => json.GetRawText() }
            : value == null ? null : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        // Null skips parsing, but any text the subclass rejects throws, even empty text: "" fails
        // for a number field.
        return text == null ? null : Parse(text) ?? throw new UserFriendlyException($"“{text}”不是有效的{name}");
    }

    public StandardDataModelDto? Convert(object? value)
        => Parse(value) is { } parsed ? new StandardDataModelDto { FieldType = id, Value = parsed, Text = Show(parsed) } : null;

    protected abstract object? Parse(string text);

    protected virtual string Show(object value) => System.Convert.ToString(value, CultureInfo.InvariantCulture)!;
}

public class TextFieldTypeProvider() : FieldTypeProvider(1, "文本", "TEXT")
{
    protected override object? Parse(string text) => text;
}

public class NumberFieldTypeProvider() : FieldTypeProvider(2, "数字", "NUMERIC")
{
    /// <summary>
    /// NumberStyles.Float accepts a sign, a decimal point and an exponent but no thousands
    /// separator, so "1e3" gives 1000 and "1,000" is rejected.
    /// </summary>
    protected override object? Parse(string text)
        => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;
}

public class DateTimeFieldTypeProvider() : FieldTypeProvider(3, "日期时间", "TEXT")
{
    protected override object? Parse(string text)
        => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? time : null;

    protected override string Show(object value) => ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
}

public class BooleanFieldTypeProvider() : FieldTypeProvider(4, "布尔", "INTEGER")
{
    /// <summary>
    /// A JSON true arrives as the raw text "true", which bool.TryParse accepts in any letter case.
    /// </summary>
    protected override object? Parse(string text)
        => text is "1" or "是" ? true : text is "0" or "否" ? false : bool.TryParse(text, out var flag) ? flag : null;

    protected override string Show(object value) => (bool)value ? "是" : "否";
}

public class FieldTypeProviderManager(IEnumerable<IFieldTypeProvider> providers) : IFieldTypeProviderManager, ITransientDependency
{
    /// <summary>
    /// Providers are sorted by Id once, and the stable OrderBy keeps injected order among equal
    /// Ids, so Get returns the first of them.
    /// </summary>
    public IEnumerable<IFieldTypeProvider> Providers { get; } = providers.OrderBy(p => p.Id).ToList();

    public IFieldTypeProvider Get(int id)
        => Providers.FirstOrDefault(p => p.Id == id) ?? throw new UserFriendlyException($"未知的字段类型：{id}");
}
