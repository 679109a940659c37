/*
 * Generic CRUD base for entities with Guid ids, reading and writing through the EF context and
 * mapping between entity and dto with Mapster. Subclasses override Filter to narrow lists and
 * WithDetails to include what single reads need; Map turns every result into a dto.
 */
using System.Linq.Expressions;
using Mapster;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;

namespace IxvoLio.Abp.LowCode.Application;

public abstract class LowCodeCrudAppService<TEntity, TDto, TListInput, TCreateInput, TUpdateInput>(LowCodeDbContext dbContext)
    : ICrudAppService<TDto, Guid, TListInput, TCreateInput, TUpdateInput>, ITransientDependency
    where TEntity : class, IEntity
    where TListInput : PagedResultRequestDto
{
    protected LowCodeDbContext DbContext => dbContext;

    protected IQueryable<TEntity> Query => dbContext.Set<TEntity>();

    // The query that reads one entity with what its dto shows below it.
    protected virtual IQueryable<TEntity> WithDetails => Query;

    public virtual async Task<TDto> GetAsync(Guid id) => Map(await GetEntityAsync(id));

    public virtual async Task<PagedResultDto<TDto>> GetListAsync(TListInput input)
    {
        // Lists read through Filter over Query, not WithDetails, so includes are not applied; the
        // count is taken on the filtered query before paging, giving the total across pages.
        var query = Filter(Query, input);
        var items = await query.Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync();
        return new PagedResultDto<TDto>(await query.LongCountAsync(), items.Select(Map).ToList());
    }

    public async Task<List<TDto>> GetAllListAsync(TListInput input) => (await Filter(Query, input).ToListAsync()).Select(Map).ToList();

    public virtual async Task<TDto> CreateAsync(TCreateInput input)
    {
        var entity = input.Adapt<TEntity>()!;
        // Any id the input carried is replaced by a new GUID.
        entity.Id = Guid.NewGuid();
        dbContext.Add(entity);
        await dbContext.SaveChangesAsync();
        return Map(entity);
    }

    public virtual async Task<TDto> UpdateAsync(Guid id, TUpdateInput input)
    {
        // Mapster copies the input onto the tracked entity, then the id is restored so the input
        // cannot move it to another key; SaveChanges writes the tracked changes.
        var entity = input.Adapt(await GetEntityAsync(id));
        entity.Id = id;
        await dbContext.SaveChangesAsync();
        return Map(entity);
    }

    public virtual async Task DeleteAsync(Guid id)
    {
        dbContext.Remove(await GetEntityAsync(id));
        await dbContext.SaveChangesAsync();
    }

    protected virtual IQueryable<TEntity> Filter(IQueryable<TEntity> query, TListInput input) => query;

    protected virtual TDto Map(TEntity entity) => entity.Adapt<TDto>();

    /// <summary>
    /// Single reads, updates and deletes all go through here, so a missing id throws
    /// EntityNotFoundException and WithDetails decides what is loaded.
    /// </summary>
    protected async Task<TEntity> GetEntityAsync(Guid id)
        => await WithDetails.FirstOrDefaultAsync(e => e.Id == id) ?? throw new EntityNotFoundException(typeof(TEntity), id);

    /// <summary>
    /// Returns default, that is null, when nothing matches, and reads through Query without
    /// details.
    /// </summary>
    protected async Task<TDto?> FirstOrNullAsync(Expression<Func<TEntity, bool>> predicate)
        => await Query.FirstOrDefaultAsync(predicate) is { } entity ? Map(entity) : default;

    protected async Task<List<TDto>> ListAsync(Expression<Func<TEntity, bool>> predicate)
        => (await Query.Where(predicate).ToListAsync()).Select(Map).ToList();
}
