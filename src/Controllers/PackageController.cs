/*
 * Exposes package operations over HTTP under api/lowCode/package. The controller implements the
 * same service interface it wraps and passes each call, with its arguments unchanged, to the
 * injected implementation.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using IxvoLio.Abp.LowCode.Dtos.PackageDtos;

namespace IxvoLio.Abp.LowCode.Controllers
{
    [Route("api/lowCode/package")]
    public class PackageController : LowCodeController, IPackageAppService
    {
        /// <summary>
        /// This is the service every action delegates to; the controller keeps no state of its own
        /// beyond this reference.
        /// </summary>
        private readonly IPackageAppService _appService;

        public PackageController(IPackageAppService appService)
        {
            _appService = appService;
        }

        [HttpGet]
        [Route("{id}")]
        public virtual async Task<PackageDto> GetAsync(Guid id)
        {
            return await _appService.GetAsync(id);
        }

        [HttpGet]
        public async Task<PagedResultDto<PackageDto>> GetListAsync(PackageListDto input)
        {
            return await _appService.GetListAsync(input);
        }

        [HttpPost]
        public virtual async Task<PackageDto> CreateAsync(CreatePackageDto input)
        {
            return await _appService.CreateAsync(input);
        }

        /// <summary>
        /// No route template names id here, so it is bound from the request rather than from a path
        /// segment as in GetAsync.
        /// </summary>
        [HttpPut]
        public virtual async Task<PackageDto> UpdateAsync(Guid id, UpdatePackageDto input)
        {
            return await _appService.UpdateAsync(id, input);
        }

        [HttpDelete]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _appService.DeleteAsync(id);
        }

        /// <summary>
        /// Packages are checked by namespace rather than by id, and the service's task is returned
        /// directly instead of being awaited.
        /// </summary>
        [HttpGet("exist")]
        public Task<bool> ExistAsync(string nameSpace)
        {
            return _appService.ExistAsync(nameSpace);
        }

        [HttpGet("find")]
        public Task<PackageDto?> FindAsync(string nameSpace)
        {
            return _appService.FindAsync(nameSpace);
        }
    }
}
