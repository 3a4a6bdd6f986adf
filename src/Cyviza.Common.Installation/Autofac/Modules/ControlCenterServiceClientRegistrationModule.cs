/*
 * Registers a WCF duplex client for IControlCenterService. Each resolve builds an InstanceContext
 * around the no-op DummyCallbackImpl, a NetTcpBinding with an ordered reliable session and Windows
 * transport security, and a DuplexChannelFactory aimed at the endpoint formatted with the port
 * from InstallerHelper, then returns a new channel from that factory.
 */
using System;
using System.Net;
using System.ServiceModel;

using Autofac;

using Cyviza.Common.Installation.ControlCenterService;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class ControlCenterServiceClientRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The service's progress callbacks land here and are dropped, since ReportProgress is
            // empty.
            builder.RegisterType<DummyCallbackImpl>()
                .AsSelf()
                .As<IControlCenterServiceCallback>();

            builder.Register<IControlCenterService>(c =>
                {
                    var instanceContext = new InstanceContext(c.Resolve<DummyCallbackImpl>());

                    // define the duplex channel (netTcpBinding) for WCF interprocess wcf communication.
                    var binding = new System.ServiceModel.NetTcpBinding();
                    binding.ReliableSession.Enabled = true;
                    // With one-day limits here and below, an idle session or a slow operation
                    // lasts up to a day before WCF faults it.
                    binding.ReliableSession.InactivityTimeout = TimeSpan.FromDays(1);
                    binding.ReliableSession.Ordered = true;
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                    // Replies above 10,000,000 bytes are rejected by the binding.
                    binding.MaxReceivedMessageSize = 10000000;
                    binding.SendTimeout = TimeSpan.FromDays(1);
                    binding.ReceiveTimeout = TimeSpan.FromDays(1);

                    // The port is looked up on every resolve, not when the module loads.
                    Int32 port = InstallerHelper.GetUsedControlCenterServicePort();

                    var channelFactory = new DuplexChannelFactory<IControlCenterService>(
                        instanceContext,
                        binding,
                        new EndpointAddress(String.Format(InstallerConsts.ControlCenterServiceEndpoint, port)))
                    {
                        Credentials =
                            {
                                Windows = { ClientCredential = CredentialCache.DefaultNetworkCredentials }
                            }
                    };

                    IControlCenterService clientChannel = channelFactory.CreateChannel();
                    ((IContextChannel)clientChannel).OperationTimeout = TimeSpan.FromDays(1);
                    // the factory serves this channel alone: close it with the channel
                    ((IContextChannel)clientChannel).Closed += (sender, args) => channelFactory.Close();

                    return clientChannel;
                }
                )
                .As<IControlCenterService>();


            base.Load(builder);
        }
    }
}
