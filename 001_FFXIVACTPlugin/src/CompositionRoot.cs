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

            // Resources (002): each list is one singleton under its class and its interfaces, and
            // is created before returning so it loads on the first ParseSettings push.
            services.AddSingleton<Resource.Abilities>();
            services.AddSingleton<Resource.IAbilityResource>(s => s.GetRequiredService<Resource.Abilities>());
            services.AddSingleton<Resource.IDefinitionRepository>(s => s.GetRequiredService<Resource.Abilities>());
            services.AddSingleton<Resource.SkillList>();
            services.AddSingleton<Resource.ISkillList>(s => s.GetRequiredService<Resource.SkillList>());
            services.AddSingleton<Resource.IActionList>(s => s.GetRequiredService<Resource.SkillList>());
            services.AddSingleton<Resource.BuffList>();
            services.AddSingleton<Resource.IBuffList>(s => s.GetRequiredService<Resource.BuffList>());
            services.AddSingleton<Resource.IStatusList>(s => s.GetRequiredService<Resource.BuffList>());
            services.AddSingleton<Resource.ZoneList>();
            services.AddSingleton<Resource.IZoneList>(s => s.GetRequiredService<Resource.ZoneList>());
            services.AddSingleton<Resource.ITerritoryList>(s => s.GetRequiredService<Resource.ZoneList>());
            services.AddSingleton<Resources.WorldList>();
            services.AddSingleton<Resource.IWorldList>(s => s.GetRequiredService<Resources.WorldList>());
            services.AddSingleton<Resource.NameList>();
            services.AddSingleton<Resource.INameResource>(s => s.GetRequiredService<Resource.NameList>());
            services.AddSingleton<Resource.ResourceData>();
            services.AddSingleton<Resource.IResourceData>(s => s.GetRequiredService<Resource.ResourceData>());
            var provider = services.BuildServiceProvider();
            provider.GetRequiredService<Resource.IResourceData>();
            return provider;
            // End of resources (002).
        }
    }
}
