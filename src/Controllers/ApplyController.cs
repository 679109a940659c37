/*
 * Exposes application records over HTTP under api/lowCode/apply by implementing the same service
 * interface it wraps and forwarding each action to the injected service unchanged. Besides the
 * five CRUD actions, it adds three lookups: by a list of provider keys, a single application
 * definition, and the table groups for one provider key. The controller keeps no state apart from
 * the service reference and reshapes no result, so every rule about missing ids or empty inputs is
 * decided by the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyDtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyTableGroupDtos;

namespace IxvoLio.Abp.LowCode.Controllers
{
    [Route("api/lowCode/apply")]
    public class ApplyController : LowCodeController, IApplyAppService
    {
        /// <summary>
        /// Holds the service that does all the work; it is set once in the constructor and only
        /// read afterwards.
        /// </summary>
        private readonly IApplyAppService _applyAppService;

        public ApplyController(IApplyAppService applyAppService)
        {
            _applyAppService = applyAppService;
        }

        [HttpGet]
        [Route("{id}")]
        public async Task<ApplyDto> GetAsync(Guid id)
        {
            return await _applyAppService.GetAsync(id).ConfigureAwait(false);
        }

        [HttpGet]
        public async Task<PagedResultDto<ApplyDto>> GetListAsync(ApplyListDto input)
        {
            return await _applyAppService.GetListAsync(input).ConfigureAwait(false);
        }

        [HttpPost]
        public async Task<ApplyDto> CreateAsync(CreateOrUpdateApplyDto input)
        {
            return await _applyAppService.CreateAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// This route has no {id} placeholder, so unlike GetAsync the id is not taken from the URL
        /// path and must come from another binding source, such as the query string.
        /// </summary>
        [HttpPut]
        public async Task<ApplyDto> UpdateAsync(Guid id, CreateOrUpdateApplyDto input)
        {
            return await _applyAppService.UpdateAsync(id, input).ConfigureAwait(false);
        }

        [HttpDelete]
        public async Task DeleteAsync(Guid id)
        {
            await _applyAppService.DeleteAsync(id).ConfigureAwait(false);
        }

        /// <summary>
        /// Api要使用的应用列表
        /// </summary>
        [HttpPost("ApplyList")]
        public async Task<List<ApplyDto>> ApplyListAsync(IEnumerable<string> providerKeys)
        {
            return await _applyAppService.ApplyListAsync(providerKeys).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取应用定义
        /// </summary>
        /// <param name="applyId">应用主键</param>
        [HttpGet("Apply/{applyId}")]
        public async Task<ApplyDto> ApplyAsync(Guid applyId)
        {
            return await _applyAppService.ApplyAsync(applyId).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取应用表集合
        /// </summary>
        /// <param name="providerKey">业务关联键</param>
        [HttpGet("AppTableGroupList")]
        public async Task<List<ApplyTableGroupDto>> AppTableGroupListAsync([Required(ErrorMessage = "业务关联键必填")] string providerKey)
        {
            return await _applyAppService.AppTableGroupListAsync(providerKey).ConfigureAwait(false);
        }
    }
}
