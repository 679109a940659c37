// Stand-in for Volo.Abp.Ddd.Application.Contracts and .Ddd.Domain (not served): paging DTOs,
// service contracts and the not-found exception.
using System.ComponentModel.DataAnnotations;

namespace Volo.Abp.Application.Dtos
{
    public class PagedResultDto<T>(long totalCount, IReadOnlyList<T> items)
    {
        public long TotalCount { get; set; } = totalCount;
        public IReadOnlyList<T> Items { get; set; } = items;
    }

    public class PagedResultRequestDto
    {
        [Range(0, int.MaxValue)]
        public int SkipCount { get; set; }
        /// <summary>
        /// There is no upper cap here, while ABP also rejects a MaxResultCount above
        /// MaxMaxResultCount, which is 1000 by default.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int MaxResultCount { get; set; } = 10;
    }
}

namespace Volo.Abp.Application.Services
{
    using Volo.Abp.Application.Dtos;

    public interface IApplicationService : IRemoteService;

    public interface ICrudAppService<TDto, in TKey, in TGetListInput, in TCreateInput, in TUpdateInput> : IApplicationService
    {
        Task<TDto> GetAsync(TKey id);
        Task<PagedResultDto<TDto>> GetListAsync(TGetListInput input);
        Task<TDto> CreateAsync(TCreateInput input);
        Task<TDto> UpdateAsync(TKey id, TUpdateInput input);
        Task DeleteAsync(TKey id);
    }
}

namespace Volo.Abp.Domain.Entities
{
    public class EntityNotFoundException(Type entityType, object? id)
        : AbpException($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}");
}
