namespace IxvoLio.Abp.LowCode.Application;

public partial class TableAppService
{
    public Task PublishAsync(Guid id) => throw new NotImplementedException();
}
