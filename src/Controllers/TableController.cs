/*
 * Exposes table operations over HTTP under api/lowCode/table, implementing the same interface as
 * the injected service and forwarding each call to it unchanged. Tables are addressed by id, by
 * package id plus code, or by package namespace plus code. Several overloads share a method name
 * and are told apart only by their routes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;
using IxvoLio.Abp.LowCode.Dtos.TableDtos;
namespace IxvoLio.Abp.LowCode.Controllers
{
    [Route("api/lowCode/table")]
    public class TableController : LowCodeController, ITableAppService
    {
        /// <summary>
        /// This is the single dependency that every action forwards to.
        /// </summary>
        private readonly ITableAppService _appService;
        public TableController(ITableAppService appService)
        {
            _appService = appService;
        }
        [HttpGet]
        [Route("{id}")]
        public virtual async Task<TableDto> GetAsync(Guid id)
        {
            return await _appService.GetAsync(id);
        }
        [HttpGet]
        public virtual async Task<PagedResultDto<TableDto>> GetListAsync(TableListDto input)
        {
            return await _appService.GetListAsync(input);
        }
        /// <summary>
        /// Takes the same filter input as the paged GetListAsync but returns a plain list rather
        /// than a paged result.
        /// </summary>
        [HttpGet("all")]
        public virtual Task<List<TableDto>> GetAllListAsync(TableListDto input)
        {
            return _appService.GetAllListAsync(input);
        }
        [HttpPost]
        public virtual async Task<TableDto> CreateAsync(CreateTableDto input)
        {
            return await _appService.CreateAsync(input);
        }
        [HttpPut]
        public virtual async Task<TableDto> UpdateAsync(Guid id, UpdateTableDto input)
        {
            return await _appService.UpdateAsync(id, input);
        }
        [HttpDelete]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _appService.DeleteAsync(id);
        }
        /// <summary>
        /// Publishing is mapped to an HTTP GET on publish/{id}, so a plain request to that path
        /// triggers it.
        /// </summary>
        [HttpGet]
        [Route("publish/{id}")]
        public virtual async Task PublishAsync(Guid id)
        {
            await _appService.PublishAsync(id);
        }
        [HttpGet("by-code")]
        public virtual async Task<TableDto> GetAsync(Guid packageId, string code)
        {
            return await _appService.GetAsync(packageId, code);
        }
        /// <summary>
        /// This is the same lookup as by-code, but the nullable return type lets a missing table
        /// come back as null.
        /// </summary>
        [HttpGet("find")]
        public Task<TableDto?> FindAsync(Guid packageId, string code)
        {
            return _appService.FindAsync(packageId, code);
        }
        /// <summary>
        /// The package is identified by its namespace string instead of its id.
        /// </summary>
        [HttpGet("by-package-code")]
        public Task<TableDto?> FindAsync(string packageNameSpace, string code)
        {
            return _appService.FindAsync(packageNameSpace, code);
        }
        [HttpGet("list/{packageId}")]
        public Task<List<TableDto>> GetListAsync(Guid packageId)
        {
            return _appService.GetListAsync(packageId);
        }
        /// <summary>
        /// Looks up a batch of tables from a collection of ids and is mapped to POST on list.
        /// </summary>
        [HttpPost("list")]
        public Task<List<TableDto>> GetListAsync(ICollection<Guid> ids)
        {
            return _appService.GetListAsync(ids);
        }
        [HttpGet("exist")]
        public Task<bool> ExistAsync(Guid packageId, string code)
        {
            return _appService.ExistAsync(packageId, code);
        }
    }
}
