/*
 * Serves the registered field types as a map from each provider's Id to its Name, rebuilt on each
 * GET.
 */
using Microsoft.AspNetCore.Mvc;

namespace IxvoLio.Abp.LowCode.Controllers;


[Route("api/lowCode/assist")]
public class AssistController: LowCodeController
{
    private readonly IFieldTypeProviderManager _fieldTypeProviderManager;
    public AssistController(IFieldTypeProviderManager fieldTypeProviderManager)
    {
        _fieldTypeProviderManager = fieldTypeProviderManager;
    }

    [HttpGet("FieldType")]
    public IDictionary<int, string> FieldTypeAsync()
    {
        IDictionary<int, string> dict = new Dictionary<int, string>();
        foreach (var provider in _fieldTypeProviderManager.Providers)
        {
            // Dictionary.Add throws on a repeated key, so two providers sharing an Id make this
            // request fail.
            dict.Add(provider.Id, provider.Name);
        }
        return dict;
    }
}
