/*
 * Handles field groups at api/lowCode/applyfieldgroup as a thin HTTP layer: each action awaits the
 * matching method of the injected field-group service and returns its result without change.
 * Alongside the five CRUD actions, ApplyFieldGroupAsync fetches one group definition. A group can
 * therefore be read either by a path id through GetAsync or through this action, whose id is not
 * part of the path.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyFieldGroupDtos;

namespace IxvoLio.Abp.LowCode.Controllers
{
    [Route("api/lowCode/applyfieldgroup")]
    public class ApplyFieldGroupController : LowCodeController, IApplyFieldGroupAppService
    {
        private readonly IApplyFieldGroupAppService _applyFieldGroupAppService;

        public ApplyFieldGroupController(IApplyFieldGroupAppService applyFieldGroupAppService)
        {
            _applyFieldGroupAppService = applyFieldGroupAppService;
        }

        [HttpGet]
        [Route("{id}")]
        public async Task<ApplyFieldGroupDto> GetAsync(Guid id)
        {
            return await _applyFieldGroupAppService.GetAsync(id).ConfigureAwait(false);
        }

        [HttpGet]
        public async Task<PagedResultDto<ApplyFieldGroupDto>> GetListAsync(ApplyFieldGroupListDto input)
        {
            return await _applyFieldGroupAppService.GetListAsync(input).ConfigureAwait(false);
        }

        [HttpPost]
        public async Task<ApplyFieldGroupDto> CreateAsync(CreateOrUpdateApplyFieldGroupDto input)
        {
            return await _applyFieldGroupAppService.CreateAsync(input).ConfigureAwait(false);
        }

        [HttpPut]
        public async Task<ApplyFieldGroupDto> UpdateAsync(Guid id, CreateOrUpdateApplyFieldGroupDto input)
        {
            // Like DeleteAsync, this route has no {id} placeholder, so the id arrives from a
            // binding source other than the URL path.
            return await _applyFieldGroupAppService.UpdateAsync(id, input).ConfigureAwait(false);
        }

        [HttpDelete]
        public async Task DeleteAsync(Guid id)
        {
            await _applyFieldGroupAppService.DeleteAsync(id).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取字段组定义
        /// </summary>
        /// <param name="applyFieldGroupId">字段分组主键</param>
        [HttpGet("ApplyFieldGroup")]
        public async Task<ApplyFieldGroupDto> ApplyFieldGroupAsync(Guid applyFieldGroupId)
        {
            // The id is passed on without a check for Guid.Empty, so how an unknown or missing id
            // is reported is left to the service.
            return await _applyFieldGroupAppService.ApplyFieldGroupAsync(applyFieldGroupId).ConfigureAwait(false);
        }
    }
}
