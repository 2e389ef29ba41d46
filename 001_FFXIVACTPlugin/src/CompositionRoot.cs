using FFXIV_ACT_Plugin.Config;
using Microsoft.Extensions.DependencyInjection;

namespace FFXIV_ACT_Plugin
{
    /// <summary>
    /// The one place where the plug-in's services are created and joined. Each interface that
    /// several names stand for resolves to the same singleton.
    /// </summary>
    public static class CompositionRoot
    {
        public static ServiceProvider Build()
        {
            var services = new ServiceCollection();

            services.AddSingleton<SettingsManager>();
            services.AddSingleton<ISettingsManager>(s => s.GetRequiredService<SettingsManager>());
            services.AddSingleton<ISettingsMediator>(s => s.GetRequiredService<SettingsManager>());

            services.AddSingleton<OverlaySettingsPropertyPage>();

            return services.BuildServiceProvider();
        }
    }
}
