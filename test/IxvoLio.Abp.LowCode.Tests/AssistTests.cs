namespace IxvoLio.Abp.LowCode.Tests;

public class AssistTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    [Fact]
    public async Task FieldType_lists_the_four_providers()
    {
        var types = (await factory.GetAsync("assist/FieldType"))!.AsObject();
        Assert.Equal("1:文本 2:数字 3:日期时间 4:布尔", string.Join(" ", types.Select(t => $"{t.Key}:{t.Value}")));
    }
}
