using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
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

            // Logfile: the log writer and the trace listener that feeds it.
            services.AddSingleton<LogOutput>();
            services.AddSingleton<ILogOutput>(s => s.GetRequiredService<LogOutput>());
            services.AddSingleton<ACTLogTraceListener>();

            return services.BuildServiceProvider();
        }
    }
}
