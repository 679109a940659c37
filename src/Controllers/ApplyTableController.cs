/*
 * Publishes application tables at api/lowCode/applytable, implementing the table service interface
 * by forwarding each action to an injected implementation of it. Besides CRUD it offers
 * single-table and per-group table lookups and a structure query keyed by provider key, table
 * group and business value. It also offers two checks that return lists of strings for required
 * data, one from a posted DTO and one from query values. Apart from the parameter defaults, all
 * validation belongs to the service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyTableDtos;

namespace IxvoLio.Abp.LowCode.Controllers
{
    [Route("api/lowCode/applytable")]
    public class ApplyTableController : LowCodeController, IApplyTableAppService
    {
        /// <summary>
        /// Set once from the constructor; every action awaits it and returns what it yields.
        /// </summary>
        private readonly IApplyTableAppService _applyTableAppService;

        public ApplyTableController(IApplyTableAppService applyTableAppService)
        {
            _applyTableAppService = applyTableAppService;
        }

        [HttpGet]
        [Route("{id}")]
        public async Task<ApplyTableDto> GetAsync(Guid id)
        {
            return await _applyTableAppService.GetAsync(id).ConfigureAwait(false);
        }

        [HttpGet]
        public async Task<PagedResultDto<ApplyTableDto>> GetListAsync(ApplyTableListDto input)
        {
            return await _applyTableAppService.GetListAsync(input).ConfigureAwait(false);
        }

        [HttpPost]
        public async Task<ApplyTableDto> CreateAsync(CreateOrUpdateApplyTableDto input)
        {
            return await _applyTableAppService.CreateAsync(input).ConfigureAwait(false);
        }

        [HttpPut]
        public async Task<ApplyTableDto> UpdateAsync(Guid id, CreateOrUpdateApplyTableDto input)
        {
            return await _applyTableAppService.UpdateAsync(id, input).ConfigureAwait(false);
        }

        [HttpDelete]
        public async Task DeleteAsync(Guid id)
        {
            await _applyTableAppService.DeleteAsync(id).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取一个应用表
        /// </summary>
        /// <param name="applyTableId">应用表主键</param>
        [HttpGet("ApplyTable")]
        public async Task<ApplyTableDto> ApplyTableAsync(Guid applyTableId)
        {
            return await _applyTableAppService.ApplyTableAsync(applyTableId).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取应用表集合
        /// </summary>
        /// <param name="appTableGroupId">应用表分组Id</param>
        [HttpGet("TableList")]
        public async Task<List<TableDetailDto>> TableListAsync(Guid appTableGroupId)
        {
            return await _applyTableAppService.TableListAsync(appTableGroupId).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取结构数据
        /// </summary>
        /// <param name="providerKey">业务关联键</param>
        /// <param name="tableGroupId">应用表分组Id</param>
        /// <param name="bussinessVal">业务关联主键</param>
        /// <param name="bussinessKey">父级自关联,必填(例：ParentId)</param>
        [HttpGet("StructData")]
        public async Task<object?> StructDataAsync(string providerKey, Guid tableGroupId, string bussinessVal, string bussinessKey = "ParentId")
        {
            // bussinessKey defaults to "ParentId" when the caller omits it, so this action and
            // SpeedCheckDataAsync assume a parent-id self-reference unless told otherwise. The
            // result is typed object? and may be null; it is serialized as the service returns it.
            return await _applyTableAppService.StructDataAsync(providerKey, tableGroupId, bussinessVal, bussinessKey).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取提交数据必填集合
        /// </summary>
        [HttpPost("CheckData")]
        public async Task<List<string>> CheckDataAsync(CheckDataDto checkDataDto)
        {
            // The check arrives as one DTO in a POST, unlike SpeedCheckDataAsync, which takes its
            // keys as separate GET parameters.
            return await _applyTableAppService.CheckDataAsync(checkDataDto).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取动态表单必填集合
        /// </summary>
        /// <param name="providerKey">业务关联键</param>
        /// <param name="bussinessVal">业务关联主键</param>
        /// <param name="bussinessKey">父级自关联<br/>【此处字段userId与字段代码保持一致，首字母必须小写】(必填)</param>
        [HttpGet("SpeedCheckData")]
        public async Task<List<string>> SpeedCheckDataAsync(string providerKey, string bussinessVal, string bussinessKey = "ParentId")
        {
            // The same "ParentId" default applies here. The casing of bussinessKey is forwarded
            // unchanged, which matters given the lower-case rule in the parameter's own
            // description.
            return await _applyTableAppService.SpeedCheckDataAsync(providerKey, bussinessVal, bussinessKey).ConfigureAwait(false);
        }
    }
}
