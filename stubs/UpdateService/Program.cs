// Stand-in for the vendor's update web service (UpdateService-v2.0: ControlService.svc, StreamingService.svc,
// SelfUpdateService.svc), which cannot be had here. Serves a folder laid out like a shared folder to the project's
// WCF client on 127.0.0.1: what it answers is read from that folder by the project's own folder providers
// (CachingUpdatesProviderFromFolder, SelfUpdateFromFolderProvider), resolved from the same Autofac modules as the
// Downloader's. Usage: UpdateService PORT FOLDER USER PASSWORD
using System;
using System.Net;
using System.Threading.Tasks;
using Autofac;
using Cyviza.Common.Autofac.Modules;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Autofac.Modules;
using Cyviza.Common.Installation.Configuration;
using Cyviza.Common.Installation.Updating;
using Cyviza.Common.Installation.Updating.WCF;

namespace Cyviza.UpdateService.StandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: UpdateService PORT FOLDER USER PASSWORD");
                return 1;
            }

            var builder = new ContainerBuilder();
            builder.RegisterAssemblyModules(typeof(PersisterRegistrationModule).Assembly,
                typeof(ConfigurationRegistrationModule).Assembly,
                typeof(WcfUpdatingRegistrationModule).Assembly);
            builder.RegisterInstance(new UpdateSourceConfiguration { Source = ItemSource.SharedFolder, SharedFolderUrl = args[1] });
            var container = builder.Build();

            var folder = new FolderService(args[1], args[2], args[3],
                container.Resolve<IUpdatesProvider>(), container.Resolve<ISelfUpdateProvider>());
            var control = new ControlService(folder);
            var streaming = new StreamingService(folder);

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{int.Parse(args[0])}/");
            listener.Start();
            Console.WriteLine($"Update service stand-in listening on http://127.0.0.1:{args[0]}/UpdateService-v2.0/ for {args[1]}");

            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() =>
                {
                    try
                    {
                        var path = context.Request.Url.AbsolutePath;
                        if (path.EndsWith("/ControlService.svc", StringComparison.OrdinalIgnoreCase))
                            control.Handle(context);
                        else if (path.EndsWith("/StreamingService.svc", StringComparison.OrdinalIgnoreCase)
                                 || path.EndsWith("/SelfUpdateService.svc", StringComparison.OrdinalIgnoreCase))
                            streaming.Handle(context);
                        else
                            context.Response.StatusCode = 404;
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                        try { context.Response.StatusCode = 500; } catch { }
                    }
                    finally
                    {
                        try { context.Response.Close(); } catch { }
                    }
                });
            }
        }
    }
}
