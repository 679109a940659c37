/*
 * An empty marker class that names the module's localization resource.
 */
namespace IxvoLio.Abp.LowCode.Localization;

public class LowCodeResource;
