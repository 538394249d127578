/*
 * Builds and starts the notification service host. Infrastructure (the SQLite DbContext, a
 * RabbitMQ connection, the event bus, the AES factory, one HttpClient and the notification
 * service) is registered once, and every handler and factory is registered as scoped so each
 * message gets its own set. After the host is built, the database schema is created if absent. A
 * callback on ApplicationStarted then calls NotificationService.OnStarted to subscribe to the bus,
 * so subscriptions begin only after the host has started.
 */
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.Factories;
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using Jalridex.Mddso.Notifications.Handlers;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Notifications.Helpers;
using Jalridex.Mddso.Notifications.Services;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Jalridex.Mddso.Notifications.Smtp;
using jalridex.mdss.database.common;
using Mddso.Common.Data.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using RabbitMQ.Client;

namespace Jalridex.Mddso.Notifications;

internal static class Program
{
    private static void Main(string[] args) => CreateHost(args).Run();

    internal static IHost CreateHost(string[] args)
    {
        // Setting the content root to the binary's directory makes configuration files load
        // relative to the executable, not the working directory.
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var configuration = builder.Configuration;
        var services = builder.Services;
        services.AddDbContext<MddsoDbContext>(options => options.UseSqlite(configuration.GetConnectionString("Database")));
        // The connection is opened on first resolution and blocks until connected; a missing
        // "RabbitMq" connection string makes new Uri throw at that point.
        services.AddSingleton(_ => new ConnectionFactory { Uri = new Uri(configuration.GetConnectionString("RabbitMq")) }.CreateConnectionAsync().GetAwaiter().GetResult());
        services.AddSingleton<IEventBusService, EventBusService>();
        // The encryption key is read once, at registration.
        services.AddSingleton<IManagedAesFactory>(new ManagedAesFactory(configuration["EncryptionKey"]));
        // One HttpClient is shared by every Teams webhook post.
        services.AddSingleton<HttpClient>();
        // As a singleton, the notification service holds only the scope factory and resolves
        // scoped handlers per message.
        services.AddSingleton<INotificationService, NotificationService>();
        services.AddScoped<INotificationEventsHandler, NotificationEventsHandler>();
        services.AddScoped<IEventHandlerFactory, EventHandlerFactory>();
        services.AddScoped<IEmailDetailsFactory, EmailDetailsFactory>();
        services.AddScoped<IEmailBuilderFactory, EmailBuilderFactory>();
        services.AddScoped<IEmailTemplateBuilder, EmailTemplateBuilder>();
        services.AddScoped<IMailDeliveryFactory, MailDeliveryFactory>();
        services.AddScoped<ISmtpTestFactory, SmtpTestFactory>();
        services.AddScoped<ISmtpConfigTester, SmtpConfigTester>();
        services.AddScoped<ITeamsEventHandler, TeamsEventHandler>();
        services.AddScoped<IJiraEventHandler, JiraEventHandler>();
        services.AddScoped<IScanProcessingHandler, ScanProcessingHandler>();
        services.AddScoped<INotificationOperator, NotificationOperator>();
        services.AddScoped<IPackagesHandler, PackagesHandler>();
        services.AddScoped<ICrossDomainRemediationHandler, CrossDomainRemediationHandler>();
        services.AddScoped<IGenerateStatisticsHandler, GenerateStatisticsHandler>();
        services.AddScoped<IMdssRemediationEventsHandler, MdssRemediationEventsHandler>();
        services.AddScoped<ITeamsCardFactory, TeamsCardFactory>();
        services.AddScoped<ITeamsAttachmentFactory, TeamsAttachmentFactory>();
        services.AddScoped<IStatisticsSummaryFactory, StatisticsSummaryFactory>();

        var host = builder.Build();
        // A scope is needed because the DbContext is scoped; EnsureCreated builds the schema only
        // when the database does not exist and changes nothing otherwise.
        using (var scope = host.Services.CreateScope())
            scope.ServiceProvider.GetRequiredService<MddsoDbContext>().Database.EnsureCreated();
        var lifetime = host.Services.GetRequiredService<IHostApplicationLifetime>();
        // ApplicationStopping is handed to the subscriptions as their cancellation token.
        lifetime.ApplicationStarted.Register(() => host.Services.GetRequiredService<INotificationService>().OnStarted(lifetime.ApplicationStopping));
        return host;
    }
}
