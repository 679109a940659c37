// Stand-in for Volo.Abp.Localization and Volo.Abp.UI, which the registry does not serve: the
// resource list of the localization options and the shared UI resource type.
namespace Volo.Abp.Localization
{
    public class AbpLocalizationOptions
    {
        public LocalizationResourceDictionary Resources { get; } = new();
    }

    public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
    {
        public LocalizationResource Add<TResource>() => this[typeof(TResource)] = new LocalizationResource();

        public LocalizationResource Get<TResource>() => this[typeof(TResource)];
    }

    public class LocalizationResource
    {
        public List<Type> BaseResourceTypes { get; } = [];

        public LocalizationResource AddBaseTypes(params Type[] types)
        {
            BaseResourceTypes.AddRange(types);
            return this;
        }
    }
}

namespace Localization.Resources.AbpUi
{
    public class AbpUiResource;
}
