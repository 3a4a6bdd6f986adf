/*
 * Wires the update service clients into an Autofac container. It sets process-wide HTTP settings,
 * registers the service configuration, and builds an Http and an Https variant of two bindings: a
 * streaming BasicHttpBinding and a reliable-session CustomBinding. It then creates one singleton
 * ChannelFactory per service and protocol, and registers channels keyed by Protocol. Unkeyed
 * channel registrations pick the keyed channel whose protocol the configuration names. The
 * provider proxies and a factory delegate consume those channels through Func and Owned, so each
 * call can get a fresh channel.
 */
using System;
using System.ServiceModel;
using System.Net;
using Autofac;
using System.ServiceModel.Channels;
using Cyviza.Common.Net;
using Cyviza.Common.Installation.Configuration;
using Autofac.Features.OwnedInstances;
using Autofac.Integration.Wcf;

namespace Cyviza.Common.Installation.Updating.WCF
{
    public class WcfUpdatingRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Expect100Continue can produce problems on some firewalls so disable it and use TLS 1.2 + 1.3 for our servers
            ServicePointManager.Expect100Continue = false;
            // ServicePointManager settings are static, so from the moment the module loads they
            // apply to every HTTP connection in the process, not just to these services.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

            // A single ProxyConfig is created when the module loads and captured by all four
            // binding lambdas, so every binding uses the same proxy settings.
            var proxyConfig = new ProxyConfig();

            // One instance per lifetime scope, so the registry is read once per scope and every
            // channel resolved in that scope sees the same protocols and endpoints.
            builder.Register(c => new CyvizaWcfServiceConfiguration())
                .InstancePerLifetimeScope();

            // Http streaming binding for the self update and streaming factories. It has no
            // lifetime setting, but only singleton factories consume it, so it is built once per
            // factory. Streamed MTOM transfer, a MaxReceivedMessageSize of int.MaxValue (about 2
            // GB) and a 60-minute receive timeout let large downloads through without buffering
            // the whole message.
            builder.Register(c =>
            {
                var binding = new BasicHttpBinding
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    MessageEncoding = WSMessageEncoding.Mtom,
                    TransferMode = TransferMode.Streamed,
                    OpenTimeout = TimeSpan.FromMinutes(10),
                    CloseTimeout = TimeSpan.FromMinutes(10),
                    SendTimeout = TimeSpan.FromMinutes(10),
                    ReceiveTimeout = TimeSpan.FromMinutes(60),
                    Security = new BasicHttpSecurity
                    {
                        Mode = BasicHttpSecurityMode.None,
                        Transport = new HttpTransportSecurity
                        {
                            ClientCredentialType = HttpClientCredentialType.None,
                            ExtendedProtectionPolicy = new System.Security.Authentication.ExtendedProtection.ExtendedProtectionPolicy(System.Security.Authentication.ExtendedProtection.PolicyEnforcement.Never)
                        }
                    },
                };
                // Without the system proxy, the address and port are joined as "{address}:{port}"
                // and passed to new Uri, which throws UriFormatException if the result is not an
                // absolute URI.
                if (proxyConfig.UseSystemProxy)
                {
                    binding.UseDefaultWebProxy = true;
                }
                else
                {
                    binding.UseDefaultWebProxy = false;
                    binding.ProxyAddress = new Uri($"{proxyConfig.ProxyAddress}:{proxyConfig.ProxyPort}");
                }
                return binding;
            })
                .Keyed<BasicHttpBinding>(Protocol.Http);

            // Same as the Http binding except that Security.Mode is Transport, which requires
            // https endpoint addresses.
            builder.Register(c =>
            {
                var binding = new BasicHttpBinding
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    MessageEncoding = WSMessageEncoding.Mtom,
                    TransferMode = TransferMode.Streamed,
                    OpenTimeout = TimeSpan.FromMinutes(10),
                    CloseTimeout = TimeSpan.FromMinutes(10),
                    SendTimeout = TimeSpan.FromMinutes(10),
                    ReceiveTimeout = TimeSpan.FromMinutes(60),
                    Security = new BasicHttpSecurity
                    {
                        Mode = BasicHttpSecurityMode.Transport,
                        Transport = new HttpTransportSecurity
                        {
                            ClientCredentialType = HttpClientCredentialType.None,
                            ExtendedProtectionPolicy = new System.Security.Authentication.ExtendedProtection.ExtendedProtectionPolicy(System.Security.Authentication.ExtendedProtection.PolicyEnforcement.Never)
                        }
                    },
                };
                if (proxyConfig.UseSystemProxy)
                {
                    binding.UseDefaultWebProxy = true;
                }
                else
                {
                    binding.UseDefaultWebProxy = false;
                    binding.ProxyAddress = new Uri($"{proxyConfig.ProxyAddress}:{proxyConfig.ProxyPort}");
                }
                return binding;
            })
                .Keyed<BasicHttpBinding>(Protocol.Https);

            // Control service binding over plain HTTP, built as a reliable session on top of the
            // transport. The transport element is added last because WCF needs the transport at
            // the bottom of the element stack. 10485760 is 10 × 1024 × 1024, that is 10 MiB, far
            // below the limit of the streaming bindings.
            builder.Register(c =>
                {
                    // Create binding collection and add our custom binding elements
                    var bindingElements = new BindingElementCollection
                    {
                        new ReliableSessionBindingElement()
                    };

                    var transportElement = new HttpTransportBindingElement
                                               {
                                                   MaxReceivedMessageSize = 10485760
                                               };
                    if (proxyConfig.UseSystemProxy)
                    {
                        transportElement.UseDefaultWebProxy = true;
                    }
                    else
                    {
                        transportElement.UseDefaultWebProxy = false;
                        transportElement.ProxyAddress = new Uri($"{proxyConfig.ProxyAddress}:{proxyConfig.ProxyPort}");
                    }
                    bindingElements.Add(transportElement);

                    // Return a new custom binding
                    return new CustomBinding(bindingElements)
                               {
                                   ReceiveTimeout = TimeSpan.FromMinutes(10)
                               };
                }).Keyed<CustomBinding>(Protocol.Http);

            // Https counterpart of the control binding; it swaps in HttpsTransportBindingElement
            // and leaves ReceiveTimeout at its default.
            builder.Register(c =>
            {
                // Create binding collection and add our custom binding elements
                var bindingElements = new BindingElementCollection
                {
                    new ReliableSessionBindingElement(),
                };
                var transportElement = new HttpsTransportBindingElement
                {
                    MaxReceivedMessageSize = 10485760
                };
                if (proxyConfig.UseSystemProxy)
                {
                    transportElement.UseDefaultWebProxy = true;
                }
                else
                {
                    transportElement.UseDefaultWebProxy = false;
                    transportElement.ProxyAddress = new Uri($"{proxyConfig.ProxyAddress}:{proxyConfig.ProxyPort}");
                }
                bindingElements.Add(transportElement);
                return new CustomBinding(bindingElements);
            })
                .Keyed<CustomBinding>(Protocol.Https);

            //
            // ChannelFactory for self update services
            //

            builder.Register(c => new ChannelFactory<IUpdatesProviderSelfUpdateService>(
              c.ResolveKeyed<BasicHttpBinding>(Protocol.Http)))
              .Keyed<ChannelFactory<IUpdatesProviderSelfUpdateService>>(Protocol.Http)
              .SingleInstance();

            // Factories are singletons: each is built once per container from its keyed binding
            // and reused for every channel. The self update and streaming factories use
            // BasicHttpBinding, while the control factories use the reliable-session
            // CustomBinding.
            builder.Register(c => new ChannelFactory<IUpdatesProviderSelfUpdateService>(
              c.ResolveKeyed<BasicHttpBinding>(Protocol.Https)))
              .Keyed<ChannelFactory<IUpdatesProviderSelfUpdateService>>(Protocol.Https)
              .SingleInstance();

            //
            // ChannelFactory for update services
            //

            builder.Register(c => new ChannelFactory<IUpdatesProviderControlService>(
              c.ResolveKeyed<CustomBinding>(Protocol.Http)))
              .Keyed<ChannelFactory<IUpdatesProviderControlService>>(Protocol.Http)
              .SingleInstance();

            builder.Register(
                c => new ChannelFactory<IUpdatesProviderControlService>(c.ResolveKeyed<CustomBinding>(Protocol.Https)))
                .Keyed<ChannelFactory<IUpdatesProviderControlService>>(Protocol.Https)
                .SingleInstance();

            //
            // ChannelFactory for streaming services
            //

            builder.Register(
                c => new ChannelFactory<IUpdatesProviderStreamingService>(c.ResolveKeyed<BasicHttpBinding>(Protocol.Http)))
                .Keyed<ChannelFactory<IUpdatesProviderStreamingService>>(Protocol.Http)
                .SingleInstance();

            builder.Register(
                c => new ChannelFactory<IUpdatesProviderStreamingService>(c.ResolveKeyed<BasicHttpBinding>(Protocol.Https)))
                .Keyed<ChannelFactory<IUpdatesProviderStreamingService>>(Protocol.Https)
                .SingleInstance();

            //
            // Channels for self update services
            //

            builder.Register(
                c =>
                    c.ResolveKeyed<ChannelFactory<IUpdatesProviderSelfUpdateService>>(Protocol.Http).CreateChannel(
                        c.Resolve<CyvizaWcfServiceConfiguration>().SelfUpdateEndpointHttp))
                        .Keyed<IUpdatesProviderSelfUpdateService>(Protocol.Http)
                        .UseWcfSafeRelease();

            // Each resolve calls CreateChannel on the shared factory with the endpoint from the
            // current scope's configuration, which gives a new channel proxy. UseWcfSafeRelease
            // makes Autofac close the channel when it is released and abort it instead if it has
            // faulted.
            builder.Register(
                c =>
                    c.ResolveKeyed<ChannelFactory<IUpdatesProviderSelfUpdateService>>(Protocol.Https).CreateChannel(
                        c.Resolve<CyvizaWcfServiceConfiguration>().SelfUpdateEndpointHttps))
                        .Keyed<IUpdatesProviderSelfUpdateService>(Protocol.Https)
                        .UseWcfSafeRelease();

            // Selection by configuration: a SelfUpdateProtocol registry value of "http" parses to
            // Protocol.Http, so this resolves the Http-keyed channel bound to
            // SelfUpdateEndpointHttp; with no override or debug flag it resolves the Https
            // channel.
            builder.Register(
                c => c.ResolveKeyed<IUpdatesProviderSelfUpdateService>(c.Resolve<CyvizaWcfServiceConfiguration>().SelfUpdateProtocol))
                .UseWcfSafeRelease();

            //
            // Channels for update services
            //

            builder.Register(
                c =>
                    c.ResolveKeyed<ChannelFactory<IUpdatesProviderControlService>>(Protocol.Http).CreateChannel(
                        c.Resolve<CyvizaWcfServiceConfiguration>().ControlEndpointHttp))
                        .Keyed<IUpdatesProviderControlService>(Protocol.Http)
                        .UseWcfSafeRelease();

            builder.Register(
                c =>
                    c.ResolveKeyed<ChannelFactory<IUpdatesProviderControlService>>(Protocol.Https).CreateChannel(
                        c.Resolve<CyvizaWcfServiceConfiguration>().ControlEndpointHttps))
                        .Keyed<IUpdatesProviderControlService>(Protocol.Https)
                        .UseWcfSafeRelease();

            // Same protocol-based selection for the control service, driven by ControlProtocol.
            builder.Register(c => c.ResolveKeyed<IUpdatesProviderControlService>(c.Resolve<CyvizaWcfServiceConfiguration>().ControlProtocol))
                .UseWcfSafeRelease();

            //
            // Channels for streaming services
            //

            builder.Register(
                c =>
                    c.ResolveKeyed<ChannelFactory<IUpdatesProviderStreamingService>>(Protocol.Http).CreateChannel(
                        c.Resolve<CyvizaWcfServiceConfiguration>().StreamingEndpointHttp))
                        .Keyed<IUpdatesProviderStreamingService>(Protocol.Http)
                        .UseWcfSafeRelease();

            builder.Register(
                c =>
                    c.ResolveKeyed<ChannelFactory<IUpdatesProviderStreamingService>>(Protocol.Https).CreateChannel(
                        c.Resolve<CyvizaWcfServiceConfiguration>().StreamingEndpointHttps))
                        .Keyed<IUpdatesProviderStreamingService>(Protocol.Https)
                        .UseWcfSafeRelease();

            // Same selection for streaming, driven by StreamingProtocol. Consumers receive it
            // through Func<Owned<>>, so each streaming channel lives in its own nested scope and
            // can be disposed separately.
            builder.Register(c => c.ResolveKeyed<IUpdatesProviderStreamingService>(c.Resolve<CyvizaWcfServiceConfiguration>().StreamingProtocol))
                .UseWcfSafeRelease();

            //
            // Update providers
            //

            builder.Register(c => new WebServiceUpdatesProviderProxy(
                    c.Resolve<UpdateSourceConfiguration>().WebServiceCredential,
                    c.Resolve<Func<IUpdatesProviderControlService>>(),
                    c.Resolve<Func<Owned<IUpdatesProviderStreamingService>>>()))
                .AsSelf()
                .Keyed<IUpdatesProvider>(ItemSource.WebService)
                .InstancePerLifetimeScope();

            // The self update proxy gets a Func<Owned<>>, so each request can resolve a new self
            // update channel in its own scope. Like the updates proxy above, which takes its
            // credential from UpdateSourceConfiguration and a Func for fresh control channels, it
            // is registered as itself and keyed by ItemSource.WebService, with one instance per
            // lifetime scope.
            builder.Register(c => new WebServiceSelfUpdateProviderProxy(
                    c.Resolve<Func<Owned<IUpdatesProviderSelfUpdateService>>>()))
                .AsSelf()
                .Keyed<ISelfUpdateProvider>(ItemSource.WebService)
                .InstancePerLifetimeScope();

            // Factory for proxies built from any UpdateSourceConfiguration instead of the
            // registered one. IComponentContext is resolved first because the context passed to a
            // registration lambda is valid only during that resolve, while the captured one serves
            // every later call. Each call builds a new proxy with the given configuration's
            // credential, but its channels still follow CyvizaWcfServiceConfiguration.
            builder.Register<Func<UpdateSourceConfiguration, WebServiceUpdatesProviderProxy>>(c =>
            {
                var context = c.Resolve<IComponentContext>();
                return config =>
                {
                    return new WebServiceUpdatesProviderProxy(config.WebServiceCredential, context.Resolve<Func<IUpdatesProviderControlService>>(), context.Resolve<Func<Owned<IUpdatesProviderStreamingService>>>());
                };
            });
        }
    }
}
