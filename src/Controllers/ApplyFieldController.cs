/*
 * Serves application fields over HTTP at api/lowCode/applyfield, implementing the field service
 * interface by forwarding every call to an injected implementation of that same interface. The
 * CRUD actions map to GET, POST, PUT and DELETE on the base route, and FieldListAsync returns the
 * fields that belong to one field group. Results and exceptions from the service pass back
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyFieldDtos;

namespace IxvoLio.Abp.LowCode.Controllers
{
    [Route("api/lowCode/applyfield")]
    public class ApplyFieldController : LowCodeController, IApplyFieldAppService
    {
        /// <summary>
        /// The only collaborator; dependency injection assigns it once and it is never replaced.
        /// </summary>
        private readonly IApplyFieldAppService _applyFieldAppService;

        public ApplyFieldController(IApplyFieldAppService applyFieldAppService)
        {
            _applyFieldAppService = applyFieldAppService;
        }

        [HttpGet]
        [Route("{id}")]
        public async Task<ApplyFieldDto> GetAsync(Guid id)
        {
            return await _applyFieldAppService.GetAsync(id).ConfigureAwait(false);
        }

        [HttpGet]
        public async Task<PagedResultDto<ApplyFieldDto>> GetListAsync(ApplyFieldListDto input)
        {
            return await _applyFieldAppService.GetListAsync(input).ConfigureAwait(false);
        }

        [HttpPost]
        public async Task<ApplyFieldDto> CreateAsync(CreateOrUpdateApplyFieldDto input)
        {
            return await _applyFieldAppService.CreateAsync(input).ConfigureAwait(false);
        }

        [HttpPut]
        public async Task<ApplyFieldDto> UpdateAsync(Guid id, CreateOrUpdateApplyFieldDto input)
        {
            return await _applyFieldAppService.UpdateAsync(id, input).ConfigureAwait(false);
        }

        [HttpDelete]
        public async Task DeleteAsync(Guid id)
        {
            await _applyFieldAppService.DeleteAsync(id).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取字段集合
        /// </summary>
        /// <param name="appFieldGroupId">字段分组主键</param>
        [HttpGet("FieldList")]
        public async Task<List<FieldDetailDto>> FieldListAsync(Guid appFieldGroupId)
        {
            // ConfigureAwait(false) lets the continuation run without the captured synchronization
            // context, and the awaited list is returned as it is.
            return await _applyFieldAppService.FieldListAsync(appFieldGroupId).ConfigureAwait(false);
        }
    }
}
