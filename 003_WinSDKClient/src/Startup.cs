/*
 * Builds the service provider and registers the SDK's client services on it as singletons.
 * ConfigureServices, called on the provider from Startup.Instance, maps each interface or base
 * type to its implementation. It then publishes the provider through IOC.ServiceProvider.
 */
using System;

namespace WinSDK.Client
{
    public static class Startup
    {
        private static ICustomServiceProvider _serviceProvider;
        /// <summary>
        /// Each read creates a new ServiceProvider and overwrites the field, so two reads give two
        /// separate providers; the one passed to ConfigureServices is the one that ends up in IOC.
        /// </summary>
        public static ICustomServiceProvider Instance
        {
            get
            {
                _serviceProvider = new ServiceProvider();
                return _serviceProvider;
            }
        }

        /// <summary>
        /// A null provider throws ArgumentNullException, and nothing is registered.
        /// </summary>
        public static void ConfigureServices(this ICustomServiceProvider services)
        {
            if (services == null)
            {
                throw new ArgumentNullException("请在调用ConfigureServices之前调用Startup.Instance进行IServiceCollection初始化");
            }
            services.AddSingleton(typeof(IEventEngine), typeof(CEventEngine));
            services.AddSingleton(typeof(IFormTypeHelper), typeof(FormTypeHelper));
            services.AddSingleton(typeof(IThreadExecuteHelper), typeof(ThreadExecuteHelper));
            services.AddSingleton(typeof(IFormShowFrontHelper), typeof(FormShowFrontHelper));

            services.AddSingleton(typeof(UserManager), typeof(UserManagerImpl));
            services.AddSingleton(typeof(WinSDK.Client.Interface.Service.UserService), typeof(UserServiceImpl));
            services.AddSingleton(typeof(ViewManager), typeof(ViewManagerImpl));
            services.AddSingleton(typeof(ConfigManager), typeof(ConfigManagerImpl));
            services.AddSingleton(typeof(ReporterManager), typeof(ThinkingReporterManager));

            services.AddSingleton(typeof(AccountManager), typeof(AccountManagerImpl));
            services.AddSingleton(typeof(DeviceManager), typeof(DeviceManagerImpl));
            services.AddSingleton(typeof(LoginManager), typeof(ShanYanLoginManagerImpl));
            services.AddSingleton(typeof(FreeManager), typeof(FreeManagerImpl));
            services.AddSingleton(typeof(OnlineTimeManager), typeof(OnlineTimeManagerImpl));
            services.AddSingleton(typeof(ChannelManager), typeof(ChannelManagerImpl));

            // Assigned only after all the registrations above, so the provider published through
            // IOC already holds every mapping.
            IOC.ServiceProvider = services;

        }
    }
}
