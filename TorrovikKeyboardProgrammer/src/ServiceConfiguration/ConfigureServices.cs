/*
 * Registers the three app services as singletons, so every SequenceEditor shares one factory and
 * definition provider; returning the collection lets calls chain.
 */
using Torrovik.Keyboard.Programmer.InternationalLayouts;
using Microsoft.Extensions.DependencyInjection;

namespace Torrovik.Keyboard.Programmer.ServiceConfiguration
{
	public static class ConfigureServices
	{
		public static IServiceCollection ConfigureTorrovikServices(this IServiceCollection services)
		{
			services.AddSingleton<PathManager>();
			services.AddSingleton<KeyboardDefinitionProvider>();
			services.AddSingleton<SequenceItemFactory>();
			return services;
		}
	}
}
