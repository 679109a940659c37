// Stand-in for Volo.Abp.BlobStoring (not served): blobs kept as files in the folder named by BlobFolder.
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.BlobStoring;

public interface IBlobContainer
{
    Task SaveAsync(string name, Stream stream, bool overrideExisting = false);
    Task<Stream> GetAsync(string name);
}

public class FileBlobContainer(IConfiguration configuration) : IBlobContainer, ITransientDependency
{
    public async Task SaveAsync(string name, Stream stream, bool overrideExisting = false)
    {
        // An existing name throws IOException here, where ABP throws BlobAlreadyExistsException.
        await using var file = new FileStream(PathOf(name), overrideExisting ? FileMode.Create : FileMode.CreateNew);
        await stream.CopyToAsync(file);
    }

    public Task<Stream> GetAsync(string name) => Task.FromResult<Stream>(File.OpenRead(PathOf(name)));

    private string PathOf(string name) => Path.Combine(Directory.CreateDirectory(configuration["BlobFolder"]!).FullName, name);
}
