// Part of the update web service stand-in: ControlService.svc (IUpdatesProviderControlService) as the project's
// CustomBinding(ReliableSession, HttpTransport) client speaks to it: SOAP 1.2 with WS-Addressing 1.0 and
// WS-ReliableMessaging (February 2005), each reply in the HTTP response of its request.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Xml.Linq;
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Events;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Prerequisites;

namespace Cyviza.UpdateService.StandIn
{
    /// <summary>
    /// Answers the client's reliable-session messages by hand rather than through a
    /// WS-ReliableMessaging channel: CreateSequence stores a session in memory under a new
    /// identifier, and each later request is matched by its Sequence header and answered in its own
    /// HTTP response, with a numbered Sequence header on the offered sequence and an
    /// acknowledgement; nothing is buffered, reordered or resent.
    /// </summary>
    internal class ControlService
    {
        private const string Rm = Soap.RmNamespace;
        private const string ContractAction = Soap.ServiceNamespace + "IUpdatesProviderControlService/";
        private static readonly XNamespace RmNs = Rm;
        private static readonly MessageVersion Version = MessageVersion.Soap12WSAddressing10;

        private readonly MessageEncoder _encoder = new TextMessageEncodingBindingElement(Version, Encoding.UTF8).CreateMessageEncoderFactory().Encoder;
        private readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();
        private readonly FolderService _folder;

        private class Session
        {
            public string Id;
            public string Offer;
            public long Received;
            public long Sent;
            public ClearTextCredential Credential;
        }

        public ControlService(FolderService folder)
        {
            _folder = folder;
        }

        public void Handle(HttpListenerContext context)
        {
            var request = _encoder.ReadMessage(context.Request.InputStream, 65536, context.Request.ContentType);
            var reply = dispatch(request);
            if (reply == null)
            {
                context.Response.StatusCode = 202;
                return;
            }

            var buffer = new MemoryStream();
            _encoder.WriteMessage(reply, buffer);
            context.Response.ContentType = _encoder.ContentType;
            context.Response.ContentLength64 = buffer.Length;
            buffer.WriteTo(context.Response.OutputStream);
        }

        private Message dispatch(Message request)
        {
            var action = request.Headers.Action ?? string.Empty;
            if (request.IsFault)
                return null; // the client aborting its session

            if (action == Rm + "/CreateSequence")
                return createSequence(request);

            if (action == Rm + "/TerminateSequence")
            {
                var id = ((XElement)XNode.ReadFrom(request.GetReaderAtBodyContents())).Element(RmNs + "Identifier").Value;
                _sessions.TryRemove(id, out var ended);
                var reply = Message.CreateMessage(Version, Rm + "/TerminateSequence",
                    new Soap.Body("TerminateSequence", Rm, w => w.WriteElementString("Identifier", Rm, ended?.Offer)));
                reply.Headers.RelatesTo = request.Headers.MessageId;
                return reply;
            }

            var session = readSequence(request);
            if (action == Rm + "/LastMessage")
            {
                var ack = Message.CreateMessage(Version, Rm + "/SequenceAcknowledgement");
                ack.Headers.Add(acknowledgement(session));
                return ack;
            }

            Message result;
            try
            {
                result = call(action.Substring(ContractAction.Length), action, request, session);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{action}: {ex.Message}");
                result = Soap.Fault(Version, ex.Message);
            }

            result.Headers.RelatesTo = request.Headers.MessageId;
            var number = ++session.Sent;
            result.Headers.Add(new Soap.Header("Sequence", w =>
            {
                w.WriteElementString("Identifier", Rm, session.Offer);
                w.WriteElementString("MessageNumber", Rm, number.ToString());
            }, true));
            result.Headers.Add(acknowledgement(session));
            return result;
        }

        private Message call(string operation, string action, Message request, Session session)
        {
            switch (operation)
            {
                case "set_Credential":
                    session.Credential = read<ClearTextCredential>(request, action);
                    return result(operation, null, null);
                case "Connect":
                    if (!_folder.IsValid(session.Credential))
                        return reply(action, SuccessStateMessage.FalseMessage("Fehlerhafte Zugangsdaten"));
                    return reply(action, _folder.Updates(updates => updates.Connect()));
                case "Disconnect":
                    return result(operation, null, null);
                case "get_IsServiceInMaintenanceMode":
                    return result(operation, typeof(bool), false);
                case "IsValidCredential":
                    return reply(action, _folder.IsValid(read<ClearTextCredential>(request, action))
                        ? SuccessStateMessage.TrueMessage()
                        : SuccessStateMessage.FalseMessage("Fehlerhafte Zugangsdaten"));
            }

            if (!_folder.IsValid(session.Credential))
                throw new Exception("Fehlerhafte Zugangsdaten");

            switch (operation)
            {
                case "GetProducts":
                    return result(operation, typeof(IEnumerable<CyvizaMsiProductInfo>), _folder.Updates(updates => updates.GetProducts().ToList()));
                case "GetHardlockDatas":
                    return result(operation, typeof(IEnumerable<HardlockData>), _folder.Updates(updates => updates.GetHardlockDatas().ToList()));
                case "GetPrerequisiteInfos":
                    return result(operation, typeof(IEnumerable<PrerequisiteInfo>), _folder.Updates(updates => updates.GetPrerequisiteInfos().ToList()));
                case "GetAvailableCloudContainers":
                    return result(operation, typeof(IEnumerable<CmHardlockNumberContainerMapping>), _folder.GetAvailableCloudContainers());
                case "GetPendingWorkshopParticipants":
                    return result(operation, typeof(IEnumerable<WorkshopParticipant>), _folder.Updates(updates => updates.GetPendingWorkshopParticipants().ToList()));
                case "AreAnyWorkshopsScheduled":
                    return result(operation, typeof(bool), _folder.Updates(updates => updates.AreAnyWorkshopsScheduled()));
                default:
                    throw new Exception("Unbekannte Operation " + operation);
            }
        }

        private Message createSequence(Message request)
        {
            var offer = ((XElement)XNode.ReadFrom(request.GetReaderAtBodyContents())).Element(RmNs + "Offer")?.Element(RmNs + "Identifier")?.Value;
            var session = new Session { Id = "urn:uuid:" + Guid.NewGuid(), Offer = offer };
            _sessions[session.Id] = session;

            // AcksTo must be the request's To, exactly: the client compares them as URIs
            var to = request.Headers.To.OriginalString;
            var reply = Message.CreateMessage(Version, Rm + "/CreateSequenceResponse", new Soap.Body("CreateSequenceResponse", Rm, w =>
            {
                w.WriteElementString("Identifier", Rm, session.Id);
                w.WriteStartElement("Accept", Rm);
                w.WriteStartElement("AcksTo", Rm);
                w.WriteElementString("Address", "http://www.w3.org/2005/08/addressing", to);
                w.WriteEndElement();
                w.WriteEndElement();
            }));
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        private Session readSequence(Message request)
        {
            var index = request.Headers.FindHeader("Sequence", Rm);
            var sequence = (XElement)XNode.ReadFrom(request.Headers.GetReaderAtHeader(index));
            // An unknown identifier throws here, outside the try in dispatch, so Program answers
            // with HTTP 500 rather than the UnknownSequence fault that WS-ReliableMessaging
            // defines; LastMessage requests take this path too.
            if (!_sessions.TryGetValue(sequence.Element(RmNs + "Identifier").Value, out var session))
                throw new Exception("Unbekannte Sequenz");

            session.Received = Math.Max(session.Received, long.Parse(sequence.Element(RmNs + "MessageNumber").Value));
            return session;
        }

        private static MessageHeader acknowledgement(Session session)
        {
            return new Soap.Header("SequenceAcknowledgement", w =>
            {
                w.WriteElementString("Identifier", Rm, session.Id);
                // Always one range from 1 to the highest message number seen, so after messages 1
                // and 3 it reports 1 to 3 and never a gap, whereas WS-ReliableMessaging
                // acknowledges only the numbers actually received.
                w.WriteStartElement("AcknowledgementRange", Rm);
                w.WriteAttributeString("Lower", "1");
                w.WriteAttributeString("Upper", session.Received.ToString());
                w.WriteEndElement();
            });
        }

        private static T read<T>(Message request, string action)
        {
            return (T)TypedMessageConverter.Create(typeof(T), action).FromMessage(request);
        }

        private static Message reply<T>(string action, T messageContract)
        {
            return TypedMessageConverter.Create(typeof(T), action + "Response").ToMessage(messageContract, Version);
        }

        private static Message result(string operation, Type declaredType, object value)
        {
            return Message.CreateMessage(Version, ContractAction + operation + "Response", Soap.Result(operation, declaredType, value));
        }
    }
}
