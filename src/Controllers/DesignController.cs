/*
 * Exposes design records over HTTP by forwarding each action unchanged to the injected
 * IDesignAppService, which the controller also implements.
 */
using IxvoLio.Abp.LowCode.Dtos.DesignDtos;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;

namespace IxvoLio.Abp.LowCode.Controllers;


[Route("api/lowCode/design")]
public class DesignController: LowCodeController ,IDesignAppService
{
    private readonly IDesignAppService _appService;

    public DesignController(IDesignAppService appService)
    {
        _appService = appService;
    }

    [HttpGet("{id}")]
    public Task<DesignDto> GetAsync(Guid id)
        => _appService.GetAsync(id);

    [HttpGet]
    public Task<PagedResultDto<DesignDto>> GetListAsync(DesignListDto input)
        => _appService.GetListAsync(input);

    /// <summary>
    /// Save and publish both accept a CreateDesignDto and return the resulting DesignDto.
    /// </summary>
    [HttpPost("save")]
    public Task<DesignDto> SaveAsync(CreateDesignDto input)
        => _appService.SaveAsync(input); 
    
    [HttpPost("publish")]
    public Task<DesignDto> PublishAsync(CreateDesignDto input)
        => _appService.PublishAsync(input);

    /// <summary>
    /// This publish overload takes only an id from the path instead of a full input body.
    /// </summary>
    [HttpPost("publish/{id}")]
    public Task<DesignDto> PublishAsync(Guid id)
        => _appService.PublishAsync(id);
    

}
