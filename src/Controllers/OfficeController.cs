/*
 * Serves spreadsheet and PDF downloads built by IOfficeAppService. Each action asks the service
 * for file content and, when it gets some, wraps it in a file response with a fixed content type
 * and a download name. When the service returns null, the action answers with an empty text body
 * instead of an error.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using IxvoLio.Abp.LowCode.Dtos.ApplyDtos;

namespace IxvoLio.Abp.LowCode.Controllers
{
    /// <summary>
    /// 导出表单
    /// </summary>
    [Route("api/lowCode/office")]
    public class OfficeController : LowCodeController
    {
        private readonly IOfficeAppService _officeAppService;


        public OfficeController(IOfficeAppService officeAppService)
        {
            _officeAppService = officeAppService;
        }



        /// <summary>
        /// 根据包ID导出指标
        /// </summary>
        [HttpPost("ExportTable")]
        public async Task<IActionResult> ExportTableAsync(Guid? packageId)
        {
            // packageId may be null and is handed to the service unchanged.
            var file = await _officeAppService.ExportTableAsync(packageId);
            if (file != null)
            {
                // The download name is the prefix plus a local timestamp such as 20240131154500,
                // and the ".xlsx" extension.
                return File(file, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "指标" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx");
            }
            // A null result gives a normal response with an empty body, so clients have to tell
            // success apart by content type or length, not by status.
            return Content(string.Empty);
        }

        /// <summary>
        /// 字段导出
        /// </summary>
        [HttpPost("ExportField")]
        public async Task<IActionResult> ExportFieldAsync(Guid? tableId)
        {
            var file = await _officeAppService.ExportFieldAsync(tableId);
            if (file != null)
            {
                // Same null handling and timestamped ".xlsx" name as the indicator export.
                return File(file, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "字段" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx");
            }
            return Content(string.Empty);
        }
         [HttpPost("DownLoadTemplate")]
        public async Task<IActionResult> DownLoadTemplateAsync( DownLoadTemplateDto downLoadTemplateDto)
        {
            // The DTO carries both the template request and the optional download name used below.
            var file = await _officeAppService.DownLoadTemplateAsync(downLoadTemplateDto);
            if (file != null)
            {
                // Because + binds tighter than ??, a supplied FileName is used exactly as given,
                // while a null one becomes the prefix plus a yyyyMMddHHmmss timestamp, with no
                // extension added in either case.
                return File(file, "application/pdf", downLoadTemplateDto.FileName ?? "导出PDF" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            }
            return Content(string.Empty);
        }
    }
}
