// Stand-in for Volo.Abp.Localization and Volo.Abp.UI (not served): localization resources, AbpUiResource.
namespace Volo.Abp.Localization
{
    public class AbpLocalizationOptions
    {
        public LocalizationResourceDictionary Resources { get; } = new();
    }

    public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
    {
        /// <summary>
        /// Adding the same resource type twice replaces the entry in this stub, whereas ABP throws
        /// for a resource that was already added.
        /// </summary>
        public LocalizationResource Add<TResource>() => this[typeof(TResource)] = new LocalizationResource();

        public LocalizationResource Get<TResource>() => this[typeof(TResource)];
    }

    public class LocalizationResource : List<Type>
    {
        public LocalizationResource AddBaseTypes(params Type[] types)
        {
            AddRange(types);
            return this;
        }
    }
}

namespace Localization.Resources.AbpUi
{
    public class AbpUiResource;
}
